/*
 * Serializable pairing of a name with a sprite icon.
 */
using System;
using UnityEngine;

[Serializable]
public class DeloreanIconCombo
{
    public string Name;
    public Sprite Icon;
}
