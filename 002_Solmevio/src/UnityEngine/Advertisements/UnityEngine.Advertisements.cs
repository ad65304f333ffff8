/*
 * Result of a show call, with Failed 0, Skipped 1 and Finished 2.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }
}
