namespace Solmevio.Spawnpool
{
	/// <summary>
	/// A spawn pool that can outlive scene changes: when m_Persistent is set at its start, the
	/// pool object (with its idle instances under it) is kept on scene loads.
	/// </summary>
	public class ManagedSpawnPool : SpawnPool
	{
		#region Fields
		public bool m_Persistent;
		#endregion

		#region Creation
		public override void Start()
		{
			base.Start();
			if (m_Persistent)
			{
				DontDestroyOnLoad(gameObject);
			}
		}
		#endregion
	}
}
