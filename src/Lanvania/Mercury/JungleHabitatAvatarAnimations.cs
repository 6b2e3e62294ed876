using UnityEngine;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Loops footWiggle. A forward FootTransition leads into FenceTiptoe. After FenceTiptoe has run
    /// for length × _randomNum, FootTransition plays backwards and returns to footWiggle.
    /// </summary>
    public class JungleHabitatAvatarAnimations : MonoBehaviour
    {
        //PRIVATE VARIABLES
        private Animation _theAnimations; //limits code use by referencing the object instead for all calls
        private float _timer; //tracks length of animations
        private float _randomNum; //randomize animation

        // Use this for initialization
        private void Start()
        {
            if (gameObject.GetComponent<Animation>() == null)
            {
                //fail tests
                Debug.Log("Attach an Animation Component to Avatar!");
            }
            else
            {
                _theAnimations = gameObject.GetComponent<Animation>();
                // The int overload excludes the maximum, so this is a whole number from 1 to 4,
                // stored as a float.
                _randomNum = Random.Range(1, 5);
            }
        }

        // Update is called once per frame
        private void Update()
        {
            /*start of Foot Wiggle to end of Foot Wiggle loops here.
				THIS IS THE DEFAULT ANIMATION STATE AND RUNS CONSTANTLY AFTER FALSE START UP IS COMPLETE*/
            if (!_theAnimations.isPlaying)
            {
                // When nothing is playing, footWiggle restarts with FootTransition queued after
                // it.
                PlayTheFootWiggle();
            }

            //footWiggle gets interrupted here, indicating the player wants to jump.
            //plays Fence Start, Fence Tiptoe and Fence End.
            if ((_theAnimations.IsPlaying("FootTransition")) && (_theAnimations["FootTransition"].speed > 0))
            {
                _timer += Time.deltaTime;
                if (_timer >= _theAnimations["FootTransition"].length)
                {
                    //plays the animation of the Avatar on the Fences
                    _theAnimations.Play("FenceTiptoe");

                    // Resetting here lets each phase measure time from its own start.
                    _timer = 0;
                }
            }
            else if ((_theAnimations.IsPlaying("FootTransition")) && (_theAnimations["FootTransition"].speed <= 0))
            {
                _timer += Time.deltaTime;
                if (_timer >= _theAnimations["FootTransition"].length)
                {
                    // The reversed transition has finished. footWiggle is rewound and set to
                    // ping-pong.
                    _theAnimations["footWiggle"].time = 0;
                    _theAnimations["footWiggle"].wrapMode = WrapMode.PingPong;
                    _theAnimations.Play("footWiggle");
                    _timer = 0;
                }
            }

            /*this plays the FenceTipToe animation for a specific period of time before ending and
				transitioning back to the FootWiggle cycle indicating the player NO longer wants to jump.*/
            if (_theAnimations.IsPlaying("FenceTiptoe"))
            {
                //calls to animation timer
                _timer += Time.deltaTime;
                // Example: a 2 s FenceTiptoe with _randomNum 3 returns after 6 s.
                if (_timer >= _theAnimations["FenceTiptoe"].length * _randomNum)
                {
                    // Starting at the end with speed -1 plays the transition backwards. The speed
                    // <= 0 branch then handles the return.
                    _theAnimations["FootTransition"].time = _theAnimations["FootTransition"].length;
                    _theAnimations["FootTransition"].speed = -1;
                    _theAnimations.Play("FootTransition");
                    _timer = 0;
                }
            }
        }

        private void PlayTheFootWiggle()
        {
            _theAnimations.Play("footWiggle");
            //have player quean the Footwiggle animation to come at the end of the startup event.
            _theAnimations.PlayQueued("FootTransition");
        }
    }
}
