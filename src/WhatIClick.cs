/*
 * Five kinds of click targets, visible only inside this assembly.
 */
using Fusion;
using UnityEngine;

internal enum WhatIClick
{
    Enemy, Spell , UI , Player , MovableEnvironment
}
