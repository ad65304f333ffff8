/*
 * Builds a Missionsave from a JSON string, copying only its "id" field, with -1 passed as the
 * fallback.
 */
using Solmevio.JSON;

public class ModelBuilderUtility {

	public ModelBuilderUtility ()
	{

	}

	public static Missionsave CreateMissionSave(string sJson)
	{
		Missionsave missionSave = new Missionsave();
		JsonObjectHelper helper = new JsonObjectHelper(sJson);
		missionSave.id = helper.GetLong("id", -1);
		return missionSave;
	}
}
