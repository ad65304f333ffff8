using UnityEngine;
using System.IO;

/// <summary>
/// Solmevio player prefs.
/// An advanced version of Unity's PlayerPrefs class that is capable of 
/// interacting with AudioClips and other new kinds of data.
/// </summary>
public abstract class OktPlayerPrefs
{
	private const string AUDIO_PATH = "/OktPrefs/Audio/";
	
	/// <summary>
	/// Initializes a new instance of the <see cref="OktPlayerPrefs"/> class.
	/// </summary>
	protected OktPlayerPrefs ()
	{
	}
	
	/// <summary>
	/// Sets an audio clip to be accessed later.
	/// </summary>
	/// <param name='sKey'>
	/// S key.
	/// </param>
	/// <param name='pAudioClip'>
	/// P audio clip.
	/// </param>
	public static bool SetAudioClip(string sKey, AudioClip pAudioClip)
	{
		if(pAudioClip == null)
			return false;
		
		// A clip whose data isn't loaded yet is not saved, and false is returned.
		if(!pAudioClip.isReadyToPlay)
			return false;
		
		int iSamples = pAudioClip.samples;
		int iChannels = pAudioClip.channels;
		int iFreq = pAudioClip.frequency;
		
		// File layout: a 12-byte header of samples, channels and frequency as ints, then one float
		// per sample per channel. For example, 44100 samples and 2 channels give 88200 floats, or
		// 12 + 352800 bytes.
		float[] vSamples = new float[(int)iSamples * iChannels];
		byte[] vData = new byte[12 + vSamples.Length * 4];
		
		pAudioClip.GetData(vSamples, 0);
		
		int iOffset = 0;
		
		// BitConverter uses the machine's byte order, and GetAudioClip reads with the same order.
		byte[] vInt_Bytes = System.BitConverter.GetBytes(iSamples);
		System.Array.Copy(vInt_Bytes, 0, vData, iOffset, vInt_Bytes.Length);
        iOffset += vInt_Bytes.Length;
		
		vInt_Bytes = System.BitConverter.GetBytes(iChannels);
		System.Array.Copy(vInt_Bytes, 0, vData, iOffset, vInt_Bytes.Length);
        iOffset += vInt_Bytes.Length;
		
		vInt_Bytes = System.BitConverter.GetBytes(iFreq);
		System.Array.Copy(vInt_Bytes, 0, vData, iOffset, vInt_Bytes.Length);
        iOffset += vInt_Bytes.Length;
		
		for(int i=0; i<vSamples.Length; ++i)
        {
			vInt_Bytes = System.BitConverter.GetBytes(vSamples[i]);
			System.Array.Copy(vInt_Bytes, 0, vData, iOffset, vInt_Bytes.Length);
            iOffset += vInt_Bytes.Length;
        }
		
		try
		{
		
			string sPath = GetAudioPath(sKey);
			
			// The folder must exist before WriteAllBytes, which does not create missing
			// directories.
			Directory.CreateDirectory(Application.persistentDataPath + AUDIO_PATH);
			
			File.WriteAllBytes(sPath, vData);
			
			return true;
		
		}
		catch(System.Exception pEx)
		{
			Debug.Log(string.Format("Couldn't Serialize an AudioClip (key = \"{0}\", clip name = \"{1}\"!\n{2}", sKey, pAudioClip.name, pEx.Message));
			
			return false;
		}
	}
	
	/// <summary>
	/// Gets an audio clip that was previously stored.
	/// </summary>
	/// <returns>
	/// The audio clip.
	/// </returns>
	/// <param name='sKey'>
	/// S key.
	/// </param>
	public static AudioClip GetAudioClip(string sKey, bool b3D = false)
	{
		string sPath = GetAudioPath(sKey);
		
		if(!File.Exists(sPath))
			return null;
		
		AudioClip pResult = null;
		
		byte[] vData = File.ReadAllBytes(sPath);
		
		int iOffset = 0;
		
		int iSamples = System.BitConverter.ToInt32(vData, iOffset);
		iOffset += 4;
		
		int iChannels = System.BitConverter.ToInt32(vData, iOffset);
		iOffset += 4;
		
		int iFreq = System.BitConverter.ToInt32(vData, iOffset);
		iOffset += 4;
		
		// The sample count is taken from the file length, not from the header values.
		float[] vData_Converted = new float[(vData.Length - 12) / 4];
		
		int iConvertStep = sizeof(float);
		
		for(int i=0; i<vData_Converted.Length; ++i)
		{
			vData_Converted[i] = System.BitConverter.ToSingle(vData, iOffset);
			iOffset += iConvertStep;
		}
		
		// The clip is named after the key and rebuilt from the saved samples, channels and
		// frequency.
		pResult = AudioClip.Create(sKey, iSamples, iChannels, iFreq, b3D, false);
		
		pResult.SetData(vData_Converted, 0);
		
		return pResult;
	}
	
	/// <summary>
	/// Determines if there is an audio key stored with the parameter id as key.
	/// </summary>
	/// <returns>
	/// <c>true</c> if there is an audio key stored; otherwise, <c>false</c>.
	/// </returns>
	/// <param name='sKey'>
	/// S key.
	/// </param>
	public static bool HasAudioKey(string sKey)
	{
		string sPath = GetAudioPath(sKey);
		
		return File.Exists(sPath);
	}
	
	/// <summary>
	/// Deletes an audio key if it exists.
	/// </summary>
	/// <param name='sKey'>
	/// S key.
	/// </param>
	public static void DeleteAudioKey(string sKey)
	{
		string sPath = GetAudioPath(sKey);
		
		if(File.Exists(sPath))
			File.Delete(sPath);
	}
	
	/// <summary>
	/// Deletes all the audio clips saved.
	/// </summary>
	public static void DeleteAllAudio()
	{
		string sPath = Application.persistentDataPath + AUDIO_PATH;
		
		if(Directory.Exists(sPath))
			Directory.Delete(sPath, true);
	}
	
	/// <summary>
	/// Gets the audio path.
	/// </summary>
	/// <returns>
	/// The audio path.
	/// </returns>
	/// <param name='sKey'>
	/// S key.
	/// </param>
	protected static string GetAudioPath(string sKey)
	{
		// The key is used directly as the file name inside the audio folder.
		return Application.persistentDataPath + AUDIO_PATH + sKey;
	}
	
	// Store dates using PlayerPrefs
    public static void StoreDate(string sKey, System.DateTime pDate)
    {
        // ToBinary keeps the DateTime's Kind, so FromBinary restores local or UTC as stored.
        PlayerPrefs.SetString(sKey, pDate.ToBinary().ToString());
    }

    // Load dates using PlayerPrefs
    public static System.DateTime LoadDate(string sKey, System.DateTime pDefault)
    {
        string sBinaryDate = PlayerPrefs.GetString(sKey, string.Empty);

        // A missing key, or text that can't be parsed, returns pDefault; a parse failure is also
        // logged.
        if (sBinaryDate != string.Empty)
        {
            try
            {
                long iBinaryDateAux = System.Convert.ToInt64(sBinaryDate);
                System.DateTime pResultAux = System.DateTime.FromBinary(iBinaryDateAux);
                return pResultAux;
            }
            catch (System.Exception pEx)
            {
                Debug.LogError(pEx.Message);
            }
        }

        return pDefault;
    }
}
