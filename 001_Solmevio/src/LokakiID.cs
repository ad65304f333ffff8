using UnityEngine;
using System;


#pragma warning disable 0618
// Disable a [Obsolete] warning about Lokaki.LokakiID.

/// <obsolete> The LokakiID is deprecated, please use Lokaki.LokakiID instead. </obsolete>
[Obsolete("Please, use Lokaki.LokakiID instead.")]
public class LokakiID : System.Attribute
{
    public int m_iId;

    public LokakiID(int id)
    {
        m_iId = id;
    }
}

#pragma warning restore 0618   // Restore the [Obsolete] warning about Lokaki.LokakiID.
