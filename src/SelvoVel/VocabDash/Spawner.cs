/*
 * Scrolls a ring of ground tiles toward the player and, once per second, places a row of
 * obstacles, fruit and vocab pickups, parenting each to the most recently recycled tile so it
 * travels with the ground. After _runTime - 1 rows a question gate is placed instead, and the
 * timer waits until QuestionScript sets _needTime again; once NumOfQuestions gates are done, the
 * next cycle places the finish line and spawning ends. Scrolling pauses while
 * Movement._answeringQuestion is set. Spawn chooses lanes in _spawnSpaces and DeterminePosition
 * turns a lane index into a position, reading _vocab and _endGame to pick the gate or finish-line
 * spot.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SelvoVel.VocabDash
{
    public class Spawner : MonoBehaviour
    {
        public List<GameObject> spawnedObjects = new List<GameObject>();
        public GameObject[] Ground;

        /// <summary>
        /// One-second ticks per cycle: with 7, ticks one to six call Spawn and the seventh places a
        /// question gate.
        /// </summary>
        public int _runTime = 7;
        public bool _needTime = true;
        public GameObject ObstacleA;
        public GameObject ObstacleB;
        public GameObject ObstacleC;
        public GameObject ObstacleD;
        public GameObject[] Fruit;
        public GameObject QuestionTrigger;
        public GameObject FinishLine;
        public GameObject _vocabPickUp;

        public int NumOfQuestions = 6;

        private GameObject _quesObstacle;
        private GameObject _finishLine;
        private GameObject _parentGround;

        private QuestionScript _myQuestion;

        Movement _myPlayer;

        /// <summary>
        /// Lane codes, of which only indexes 0–2 are read: 1 obstacle, 2 fruit, 4 vocab, while 0
        /// and 3 leave the lane empty. Spawn rebuilds the array on each call.
        /// </summary>
        int[] _spawnSpaces;

        public int _spawnCnt;
        int _questionCnt;

        /// <summary>
        /// Units per second every ground tile moves toward negative z.
        /// </summary>
        float GroundTranslationRate = 19.0f;
        float _timer;

        bool _vocab;
        bool _endGame;
        public bool _startGame;
        /// <summary>
        /// Set after a roll of 3 is kept; the next roll of 3 is then rerolled and this clears, so
        /// kept and rerolled threes alternate.
        /// </summary>
        bool _spwnedTiki;
        bool _spwnedVocab;
        bool _spwnedFruit;

        public bool ShouldFruitAndVocabBeSpawned;

        // Use this for initialization
        void Start()
        {
            _myPlayer = (Movement) GameObject.FindWithTag("Player").GetComponent(typeof (Movement));
            _spawnSpaces = new int[6];
            // Ground[2] is the parent until a tile is recycled, so Ground needs at least three
            // tiles.
            _parentGround = Ground[2];
            ShouldFruitAndVocabBeSpawned = true;
        }

        // Update is called once per frame
        void Update()
        {
            if (_startGame)
            {
                if (!_myPlayer._answeringQuestion)
                {
                    for (int i = 0; i < Ground.Length; i++)
                    {
                        GameObject ground = Ground[i];

                        ground.transform.position = new Vector3(ground.transform.position.x, ground.transform.position.y, ground.transform.position.z - GroundTranslationRate*Time.deltaTime);

                        // A tile past z = -29 moves to 70 beyond the tile before it in the array,
                        // index 0 wrapping to the last, and becomes the parent for new spawns:
                        // with the previous tile at 12 it lands at 82.
                        if (ground.transform.position.z <= -29)
                        {
                            int prevIndex = i - 1;
                            if (prevIndex == -1)
                                prevIndex = Ground.Length - 1;

                            GameObject prevGround = Ground[prevIndex];

                            ground.transform.position = new Vector3(ground.transform.position.x,
                                ground.transform.position.y, prevGround.transform.position.z + 70);

                            _parentGround = ground;
                        }
                    }
                }

                if (!_vocab && !_endGame)
                {
                    // _needTime is false from a tick until Spawn finishes, and after a gate until
                    // QuestionScript sets it, so the timer holds still meanwhile.
                    if (_needTime)
                    {
                        _timer += Time.deltaTime;
                    }

                    if (_timer > 1)
                    {
                        _timer = 0;
                        _spawnCnt += 1;
                        _needTime = false;
                        if (_spawnCnt < _runTime)
                        {

                            Spawn();
                        }

                        else
                        {
                            _spawnCnt = 0;
                            _questionCnt += 1;
                            _vocab = true;
                            // _questionCnt counts finished cycles; with NumOfQuestions 6, cycles
                            // one to six place gates and cycle seven sets _endGame, so the finish
                            // line takes the seventh gate's place.
                            if (_questionCnt >= NumOfQuestions + 1)
                            {
                                _endGame = true;
                            }
                        }
                    }
                }

                // Both spawn methods clear _vocab, so each places one object per cycle.
                if (_vocab && !_endGame)
                {
                    SpawnVocabObstacle();
                }

                if (_vocab && _endGame)
                {
                    SpawnFinishLine();
                }
            }
        }

        void SpawnFinishLine()
        {
            _finishLine =
                (GameObject)
                    Instantiate(FinishLine, DeterminePosition(0, false),
                        FinishLine.transform.rotation);
            _finishLine.transform.parent = _parentGround.transform;
            _vocab = false;
        }

        void SpawnVocabObstacle()
        {
            _quesObstacle =
                (GameObject)
                    Instantiate(QuestionTrigger, DeterminePosition(0, false),
                        QuestionTrigger.transform.rotation);
                _quesObstacle.transform.parent = _parentGround.transform;
                
            _vocab = false;
        }

        /// <summary>
        /// Places one row. A positive howManySpawned marks that many of the three lanes for
        /// obstacles, with 3 spawning the single ObstacleC instead; free lanes may then get one
        /// fruit. Zero or below places only pickups: one fruit and, after the first gate, one vocab
        /// at most. Both branches set _needTime to restart the timer.
        /// </summary>
        void Spawn()
        {
            _spawnSpaces = new int[6];

            int spawnCount = 0;
            // Integer Random.Range excludes its maximum, so this is -1, 0, 1, 2 or 3, and two of
            // the five values give a row without obstacles.
            int howManySpawned = Random.Range(0, 5) - 1;

            // A kept 3 fills every lane, so every other roll of 3 is rerolled to 0, 1 or 2.
            if(howManySpawned == 3)
            {
                if(_spwnedTiki)
                {
                    howManySpawned = Random.Range(0, 3);
                    _spwnedTiki = false;
                }

                else
                {
                    _spwnedTiki = true;
                }
            }

            if (howManySpawned > 0)
            {
                _spwnedFruit = false;
                // Lanes flip at random until the target is reached; marked lanes stay marked and
                // the break stops at the target, so exactly howManySpawned lanes end up as 1.
                while (spawnCount < howManySpawned)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (_spawnSpaces[i] != 1)
                        {
                            _spawnSpaces[i] = Random.Range(0, 2);
                            if (_spawnSpaces[i] == 1)
                            {
                                spawnCount += 1;
                                if (spawnCount >= howManySpawned)
                                {
                                    break;
                                }

                            }
                        }
                    }
                }

                if (spawnCount >= howManySpawned)
                {
                    // A fresh list each call, so it only holds the current row.
                    spawnedObjects = new List<GameObject>();

                    // Counts 1 and 2 map each marked lane to a prefab: lane 0 ObstacleA, lane 1
                    // ObstacleD, lane 2 ObstacleB. A count of 3 marks all lanes but spawns only
                    // ObstacleC at position index 3.
                    if (howManySpawned != 3)
                    {
                        for (int i = 0; i < _spawnSpaces.Length; i++)
                        {
                            if (_spawnSpaces[i] == 1)
                            {
                                switch (i)
                                {
                                    case 0:
                                        spawnedObjects.Add(
                                            (GameObject)
                                                Instantiate(ObstacleA, DeterminePosition(i, false),
                                                    ObstacleA.transform.rotation));
                                        break;
                                    case 1:
                                        spawnedObjects.Add(
                                            (GameObject)
                                                Instantiate(ObstacleD, DeterminePosition(i, false),
                                                    ObstacleD.transform.rotation));
                                        break;
                                    case 2:
                                        spawnedObjects.Add(
                                            (GameObject)
                                                Instantiate(ObstacleB, DeterminePosition(i, false),
                                                    ObstacleB.transform.rotation));
                                        break;
                                }
                            }
                        }
                    }
                    else
                    {
                        spawnedObjects.Add(
                            (GameObject)
                                Instantiate(ObstacleC, DeterminePosition(3, false),
                                    ObstacleC.transform.rotation));
                    }

                    // Free lanes roll 2 or 3, and only the first lane rolling 2 gets a fruit.
                    // _spwnedFruit was cleared above, so the limit is one fruit per row; with all
                    // lanes blocked none appears.
                    if (ShouldFruitAndVocabBeSpawned)
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            if (_spawnSpaces[i] != 1)
                            {
                                _spawnSpaces[i] = Random.Range(2, 4);
                                if (_spawnSpaces[i] == 2)
                                {
                                    if (!_spwnedFruit)
                                    {
                                        var fruitNum = Random.Range(0, Fruit.Length);
                                        spawnedObjects.Add(
                                            (GameObject)
                                                Instantiate(Fruit[fruitNum], DeterminePosition(i, true),
                                                    Fruit[fruitNum].transform.rotation));
                                        _spwnedFruit = true;
                                    }
                                }
                            }
                        }
                    }
                    foreach (var obj in spawnedObjects)
                    {
                        obj.transform.parent = _parentGround.transform;
                    }
                    _needTime = true;
                }
            }
            else
            {

                _spwnedFruit = false;
                _spwnedVocab = false;

                spawnedObjects = new List<GameObject>();
                if (ShouldFruitAndVocabBeSpawned)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (_spawnSpaces[i] != 1)
                        {
                            // Code 4, the vocab pickup, only becomes possible after the first
                            // gate, through the wider range 2 to 4.
                            if (_questionCnt >= 1)
                            {
                                _spawnSpaces[i] = Random.Range(2, 5);
                            }
                                
                            else
                            {
                                _spawnSpaces[i] = Random.Range(2, 4);
                            }
                            
                            if (_spawnSpaces[i] == 2)
                            {
                                if (!_spwnedFruit)
                                {
                                    var fruitNum = Random.Range(0, Fruit.Length);
                                    spawnedObjects.Add(
                                        (GameObject)
                                            Instantiate(Fruit[fruitNum], DeterminePosition(i, true),
                                                Fruit[fruitNum].transform.rotation));
                                    _spwnedFruit = true;
                                }
                            }

                            else if (_spawnSpaces[i] == 4)
                            {
                               if(!_spwnedVocab)
                               {
                                   spawnedObjects.Add(
                                   (GameObject)
                                       Instantiate(_vocabPickUp, DeterminePosition(i + 3, true), 
                                           _vocabPickUp.transform.rotation));
                                   _spwnedVocab = true;
                               }
                            }
                        }
                    }
                }
                foreach (var obj in spawnedObjects)
                {
                    obj.transform.parent = _parentGround.transform;
                }

                _needTime = true;
            }
        }

        /// <summary>
        /// Maps an index to a point at this spawner's z. For obstacles, indexes 0–3 copy x and y
        /// from ObstacleA, ObstacleD, ObstacleB and ObstacleC; for pickups, 0–2 use x of -5, 0 and
        /// 5 at the spawner's height, and 3–5 the same x at y = 6. An index with no case returns
        /// the zero vector.
        /// </summary>
        Vector3 DeterminePosition(int index, bool isBanana)
        {
            Vector3 spawnPos = new Vector3();

            if (!_vocab)
            {
                if (!isBanana)
                {
                    switch (index)
                    {
                        case 0:
                            spawnPos = new Vector3(ObstacleA.transform.position.x, ObstacleA.transform.position.y,
                                transform.position.z);
                            break;
                        case 1:
                            spawnPos = new Vector3(ObstacleD.transform.position.x, ObstacleD.transform.position.y,
                                transform.position.z);
                            break;
                        case 2:
                            spawnPos = new Vector3(ObstacleB.transform.position.x, ObstacleB.transform.position.y,
                                transform.position.z);
                            break;
                        case 3:
                            spawnPos = new Vector3(ObstacleC.transform.position.x, ObstacleC.transform.position.y,
                                transform.position.z);
                            break;
                    }
                }
                else
                {
                    switch (index)
                    {
                        case 0:
                            spawnPos = new Vector3(-5, transform.position.y,
                                transform.position.z);
                            break;
                        case 1:
                            spawnPos = new Vector3(0, transform.position.y,
                                transform.position.z);
                            break;
                        case 2:
                            spawnPos = new Vector3(5, transform.position.y,
                                transform.position.z);
                            break;
                        case 3:
                            spawnPos = new Vector3(-5, 6,
                                transform.position.z);
                            break;
                        case 4:
                            spawnPos = new Vector3(0, 6,
                                transform.position.z);
                            break;
                        case 5:
                            spawnPos = new Vector3(5, 6,
                                transform.position.z);
                            break;
                    }
                }
            }

            else
            {
                // With _vocab set the index is ignored: a question gate goes to x -1, y -1, and
                // the finish line to its prefab's x and y, 30 units further along z.
                if (!_endGame)
                {
                    spawnPos = new Vector3(-1, -1, transform.position.z);
                }
                else
                {
                    spawnPos = new Vector3(FinishLine.transform.position.x, FinishLine.transform.position.y,
                                transform.position.z + 30);
                }
            }
            return spawnPos;
        } //ends DeterminePosition
    }
}
