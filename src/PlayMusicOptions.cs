/*
 * Bit flags that combine options for playing music.
 */
using Torrivik.Game;
using UnityEngine;


namespace Torrivik.Game {
/// <summary>
/// Powers of two, so Loop | Restart gives 3.
/// </summary>
[System.Flags]
public enum PlayMusicOptions
{
    None    = 0,
    Loop    = 1,
    Restart = 2
};

}   // namespace
