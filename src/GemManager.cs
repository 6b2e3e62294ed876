/*
 * Shows a row of gem objects, trimmed from the end to the game's gem count on Start and on every
 * game reset. Each steal hands out a new copy of the first gem, hides the last visible one and
 * tells the game when none remain.
 */
using UnityEngine;
using Zenject;
using ValneRex;

public class GemManager : MonoBehaviour {
    [Inject]
    private MonkeyRushGame _game;
    public GameObject[] Gems;
    public int _gemCount;



	public void Start()
    {
        Reset();
        _game.Reset += Reset;
	}

    private void Reset()
    {
        foreach (GameObject gem in Gems)
        {
            gem.SetActive(true);
        }
        _gemCount = Gems.Length;
        while(_gemCount > _game.GemCount)
        {
            DisbaleGem();
        }
    }

    /// <summary>
    /// Returns null once no gems remain. Otherwise the clone is made before a gem is hidden, and
    /// GemsDepleted fires only on the steal that takes the count to zero.
    /// </summary>
    public GameObject StealGem()
    {
        if(_gemCount <= 0)
        {
            return null;
        }

        GameObject g = Instantiate(Gems[0]);
        DisbaleGem();

        if(_gemCount <= 0)
        {
            _game.GemsDepleted();
        }
        return g;
    }

    private void DisbaleGem()
    {
        Gems[_gemCount - 1].SetActive(false);
        _gemCount--;
    }
} 
