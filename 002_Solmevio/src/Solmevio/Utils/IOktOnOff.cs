/*
 * Declared without a modifier, so internal: sets an on/off status and queries whether it is
 * enabled.
 */
using UnityEngine;


namespace Solmevio.Utils{
    interface IOktOnOff{

        void SetStatus(bool bIsOn);

        bool IsEnabled ();
    }
}
