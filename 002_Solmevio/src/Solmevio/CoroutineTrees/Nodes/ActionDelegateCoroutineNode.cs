using System;
using System.Collections;

namespace Solmevio.CoroutineTrees.Nodes
{
	/// <summary>
	/// Calls DelegateToRun and succeeds. The delegate is a node parameter, e.g. the context entry
	/// "ActionDelegate:DelegateToRun" for a node object named ActionDelegate.
	/// </summary>
	public class ActionDelegateCoroutineNode : BaseCoroutineNode
	{
		#region Fields
		public Action<object[]> DelegateToRun;
		#endregion

		#region Overriden functions
		public override string NodeDescription
		{
			get { return "Runs the delegate given as its parameter."; }
		}

		protected override IEnumerator ExecuteStep(CoroutineTreeContext pContext, Action<string> dNotifySuccess, Action<string> dNotifyFailure)
		{
			if (DelegateToRun != null)
			{
				DelegateToRun(new object[0]);
			}
			dNotifySuccess("Ran the delegate.");
			yield break;
		}
		#endregion
	}
}
