/*
 * Declares an empty subclass of FlyoffPlayerResource with no added members.
 */
using UnityEngine;

public class FlyoffTokenFortuneWheel : FlyoffPlayerResource
{
}
