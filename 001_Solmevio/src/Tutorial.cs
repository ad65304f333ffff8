/*
 * Static helpers that read tutorial state from the TutorialPopup. A tutorial counts as running
 * only while that popup exists and is open. A named check compares the current tutorial name
 * exactly, or as a regex pattern. End clears the popup, and AddOnFinishDelegate hooks its sleep.
 */
using System;
using Solmevio.Trigger;
using UnityEngine;

public abstract class Tutorial
{
	protected Tutorial()
	{
	}

	public static bool IsRunning()
	{
		TutorialPopup pPopup = UIPopupManager.GetPopup<TutorialPopup>(true);
		if(pPopup == null || !pPopup.IsOpen())
		{
			return false;
		}
		return true;
	}
	
	public static bool IsRunning(string sTutorial, bool bMatchRegex = false)
	{
		TutorialPopup pPopup = UIPopupManager.GetPopup<TutorialPopup>(true);
		if(pPopup == null || !pPopup.IsOpen())
		{
			return false;
		}
		
		string sCurrentTutorial = pPopup.GetCurrentTutorialName();
		if(sCurrentTutorial != null)
		{
			if(bMatchRegex)
			{
				// Regex.IsMatch is not anchored, so the pattern "Intro" matches both "IntroBattle"
				// and "HeroIntro"; "^Intro" matches only the first.
				return System.Text.RegularExpressions.Regex.IsMatch(sCurrentTutorial, sTutorial);
			}
			
			return sTutorial == sCurrentTutorial;
		}
		
		return false;
	}
	
	public static void End()
	{
		if(!IsRunning())
		{
			return;
		}
		
		TutorialPopup pPopup = UIPopupManager.GetPopup<TutorialPopup>(true);
		pPopup.Clear();
	}
	
	public static void AddOnFinishDelegate(Action pAction)
	{
		TutorialPopup pPopup = UIPopupManager.GetPopup<TutorialPopup>(true);
		if(pPopup != null)
		{
			pPopup.AddOnSleepDelegate(pAction);
		}
	}

}
