/*
 * Adds nothing to IAPManager, so purchases use its delayed, cheat-configured response.
 */
using UnityEngine;

public class IAPManagerApple : IAPManager
{
}
