/*
 * Empty component; inputPlatformHandler enables or disables it per platform, but it defines no
 * behaviour.
 */
using UnityEngine;

public class inputControllerPad : MonoBehaviour {

}
