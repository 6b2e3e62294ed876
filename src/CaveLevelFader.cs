/*
 * Fades the colour of renderers grouped by cave level as the avatar changes level. The newly
 * entered level brightens while the others darken over TransTime seconds, and the avatar's level
 * is polled every frame.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class CaveLevelInf
{
    public int Level;
    public List<Renderer> Contents = new List<Renderer>();

    public void SetColor(float val)
    {
        // Brightness never drops below 0.25, so a faded level stays faintly visible; only the RGB
        // of _Color changes and alpha is kept.
        val = Mathf.Max(0.25f, val);
        foreach (var ren in Contents)
        {
            foreach (var mat in ren.materials)
            {
                Color target = mat.GetColor("_Color");
                target.r = val;
                target.g = val;
                target.b = val;
                mat.SetColor("_Color", target);
            }
        }
    }
}

public class CaveLevelFader : MonoBehaviour
{
    public List<CaveLevelInf> Levels = new List<CaveLevelInf>();
    public DeloreanAvatarController Avatar;
    private int _curLevel = -1;
    private int _oldLevel;
    private float _transTime;
    private bool _isTransition;
    public float TransTime = 1f;

    public void Start()
    {
        Avatar = DeloreanGame.Instance.Avatar;
        DoTransitions(Avatar.CurrentLevel);
    }
    
    public void Update()
    {
        if (Avatar.CurrentLevel != _curLevel)
        {
            DoTransitions(Avatar.CurrentLevel);
            // Show new stuff, hide old stuff
        }
        if (_isTransition)
        {
            _transTime -= Time.deltaTime;
            // t runs from 1 down to 0: with TransTime 1, after 0.25 s t is 0.75, so the current
            // level sits at 0.25 and the old level at 0.75.
            float t = _transTime / TransTime;
         
                
            
            foreach (var level in Levels)
            {

                // When the old level is -1, as on the first transition from Start, every level
                // fades: the current one up, all others down.
                if (_oldLevel != -1 && level.Level != _curLevel && level.Level != _oldLevel)
                {
                    continue;
                }

                if (level.Level == _curLevel)
                {
                    level.SetColor(1 - t);
                }

                else
                {
                    level.SetColor(t);
                }
            }
            if (_transTime <= 0)
                _isTransition = false;
        }
    }

    private void DoTransitions(int newLevel)
    {
        _oldLevel = _curLevel;
        _curLevel = newLevel;
        _isTransition = true;
        _transTime = TransTime;
    }
}
