using System;
	
namespace Assets.Source.Framework.ServerCommunication
{
	/// <summary>
	/// Sigmoid backoff that eases from startms to endms over numSteps steps and then stays at
	/// endms.
	/// </summary>
	public class RetryBackoff
	{
		// based on TCP Exponential backoff algorithm
        // see: http://en.wikipedia.org/wiki/Exponential_backoff

		// this method is mostly used for TCP and networking
		// in our context we are interested in the sigmoid function
		// which applies backoff in a more controlled manner than the TCP algorithm
		// e.g. after ten retries - 1 hour - re-attempts linger at the interval rate of 30 minutes (which is the max interval) - in the TCP world the
		// retry interval would be about 300 hours by contrsast.
		// see: http://en.wikipedia.org/wiki/Sigmoid_function#Applications
        const double MaxWaitMin = 30;   // represents the fastest retry period we want in minutes

        const double MinWaits = 1; // the minimum number of retries we want

        const double ms = 1000; // 1 second in millisecs

	    double _Startms; // start time in ms
        int _NumSteps; // number of backoff steps
        double _Endms; // the max back off time  in ms for any particular step
        int _CurrentStep; // the current step
	    double _boundary; // boundaries of the x and y value in the sigmoid function

        double _Currentms;

		public RetryBackoff (double startms, int numSteps, double endms, int currentStep = 0, double boundary = 6.0)
		{
			// currentStep may equal numSteps, which starts the backoff already at endms.
			if (numSteps < currentStep) {
				throw new ArgumentException ("current step must be less than numSteps", "currentStep");
			}

			this._Startms = startms;
			this._NumSteps = numSteps;
			this._Endms = endms;
			this._CurrentStep = 0;
			this._boundary = boundary;
			        
            // if we are starting the backoff from a higher step then we need to advance to that step
			while (_CurrentStep < currentStep) {
				IncrementStep ();
			}
		}

		void IncrementStep() 
		{
            if (_CurrentStep < _NumSteps) 
            {
	            // x runs linearly from -boundary at step 0 to +boundary at step numSteps-1.
	            var x = -_boundary + 2.0 * _boundary * _CurrentStep / (_NumSteps - 1);

	            var minSigmoid = 1.0 / (1.0 + Math.Exp (Math.Abs (_boundary)));
				var sigmoid = 1.0 / (1.0 + Math.Exp (-x)); // the sigmoid dependent variable
				// Rescales the sigmoid so step 0 gives exactly 0 and the last step exactly 1. For
				// example, with start 1000, end 1800000 and 10 steps, Next gives 1000 first and
				// 1800000 on the tenth call.
				var scaled = (sigmoid - minSigmoid) / (1.0 - 2.0 * minSigmoid);

            // The middle step, where x is 0, gives the midpoint of start and end.
            _Currentms = scaled * (_Endms - _Startms) + _Startms;

            _CurrentStep++;
            }
        }

        /// <returns>The next backoff interval in ms.</returns>
        public double Next
        {
            get {
                // Past the last step IncrementStep does nothing, so Next keeps returning endms.
                IncrementStep ();

                return _Currentms;
            }
        }
	}
}
