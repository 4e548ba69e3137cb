/*
 * Declares an empty subclass of FlyoffTextUp that inherits all its behavior.
 */
using UnityEngine;

public class FlyoffTextUpPlayerResource : FlyoffTextUp
{
}
