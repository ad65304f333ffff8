/*
 * Tears down every open UIWindow and UIPopup except those tagged "DoNotDestroyOnLoad", handing
 * each to its manager with the removal flag set. It also samples an EZAnimation interpolator into
 * a Unity AnimationCurve.
 */
using System;
using UnityEngine;
using Solmevio.Patterns;
using Solmevio.UI;
using Solmevio.DataStructure;

namespace Solmevio.UI
{
    public static class UIUtility
    {
        public static void DeinitializeUIs()
        {
            // Both arrays are gathered before any removal, so removing windows cannot change what
            // the popup loop sees.
            UIWindow[] arrWindows = UnityEngine.Object.FindObjectsOfType<UIWindow>();
            UIPopup[] arrPopups = UnityEngine.Object.FindObjectsOfType<UIPopup>();
            {
                foreach (UIWindow window in arrWindows)
                {
                    if (window.tag != "DoNotDestroyOnLoad")
                    {
                        UIWindowManager.RemoveWindow(window, true);
                    }
                }
                foreach (UIPopup popup in arrPopups)
                {
                    if (popup.tag != "DoNotDestroyOnLoad")
                    {
                        UIPopupManager.RemovePopup(popup, true);
                    }
                }
            }
        }
        
        public static AnimationCurve EzAnimationToAnimationCurve(EZAnimation.Interpolator interpolator)
        {
            // 50 keys spread evenly over times 0 to 1, so the last key holds the value for 1. The
            // curve's time axis runs 0 to 1.
            Keyframe[] curveKeyFrames = new Keyframe[50];
            for (int i = 0; i < curveKeyFrames.Length; i++)
            {
                // The divisor is 49, so i = 0 gives t = 0, i = 1 gives about 0.0204 and i = 49
                // gives exactly 1.
                float t = i / (float)(curveKeyFrames.Length - 1);
                curveKeyFrames[i] = new Keyframe(t, interpolator(t, 0, 1, 1));
            }
            AnimationCurve animationCurve = new AnimationCurve(curveKeyFrames);
            return animationCurve;
        }
    }
}
