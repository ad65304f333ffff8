/*
 * Declares a MonoBehaviour with no fields or methods of its own.
 */
using UnityEngine;
using Solmevio.Logout;
using Solmevio.Advertisement;
using Solmevio.Common;
using Solmevio.JSON;
using CrossPromotions;

public class QuizDebugConsole : MonoBehaviour
{
}
