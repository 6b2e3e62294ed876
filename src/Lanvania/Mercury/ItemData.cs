/*
 * Plain serializable record of a customization item: its name, id, price and level requirement,
 * plus its colour, sprite, texture and prefab.
 */
using System;
using UnityEngine;

namespace Lanvania.Mercury
{
    [Serializable]
    public class ItemData
    {
        public string Name;
        public int ID;
        public int Price;
        public int LevelReq;
        public Color Color;
        public Sprite Sprite;
        public Texture2D Texture;
        public GameObject Prefab;
    }
}
