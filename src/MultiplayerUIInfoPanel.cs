/*
 * An empty screen type that adds nothing to UISingleScreenBase.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerUIInfoPanel : UISingleScreenBase
{

}
