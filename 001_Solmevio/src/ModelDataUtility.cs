/*
 * Clears the target list, then adds for each requested id the first model whose "id" matches,
 * keeping the order of ids.
 */
using Solmevio.Persistency;
using System.Collections.Generic;

public class ModelDataUtility
{
	public ModelDataUtility ()
	{

	}

	public void FillList<T>(List<T> lItems, List<T> lListToFill, long[] ids) where T : OktModelBase, new()
	{
		lListToFill.Clear ();
		foreach (long id in ids)
		{
			foreach(T model in lItems)
			{
				if(model.GetLong("id") == id)
				{
					lListToFill.Add(model);
					break;
				}
			}

		}
	}
}
