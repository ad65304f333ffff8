using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif
using Solmevio.CoroutineTrees;
using Solmevio.Localization;
using Solmevio.Miscellaneous;
using Solmevio.Patterns;
using Solmevio.Trigger;
using Solmevio.UI;
using Solmevio.Utils;
using Solmevio.Web;
