/*
 * Has no fields, so parsing a frame into it reads nothing from it.
 */
using System;

[Serializable]
public class Kick
{
}
