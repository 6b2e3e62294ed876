/*
 * Produces retry delays that rise along a normalized logistic curve from startms to endms over
 * numSteps reads.
 */
using System;

namespace QuaviTix.Networking
{
    public class RetryBackoff
    {
        const double MaxWaitMin = 30.0;
        const double MinWaits = 1.0;
        const double ms = 1000.0;

        double _Startms;
        int _NumSteps;
        double _Endms;
        int _CurrentStep;
        double _boundary;
        double _Currentms;

        public RetryBackoff(double startms, int numSteps, double endms, int currentStep = 0, double boundary = 6.0)
        {

            // A currentStep equal to numSteps is allowed and fast-forwards to the last delay.
            if (numSteps < currentStep)
                throw new ArgumentException("current step must be less than numSteps", "currentStep");

            _Startms = startms;
            _NumSteps = numSteps;
            _Endms = endms;
            _CurrentStep = 0;
            _boundary = boundary;
            while (_CurrentStep < currentStep)
            {
                IncrementStep();
            }
        }

        void IncrementStep()
        {
            if (_CurrentStep < _NumSteps)
            {
                // Maps the step linearly from -boundary at step 0 to +boundary at step numSteps-1.
                double x = (-_boundary) + (2.0 * (_boundary) * (_CurrentStep) / (_NumSteps - 1));
                double edge = 1.0 / (1.0 + Math.Exp(Math.Abs(_boundary)));
                double z = 1.0 / (1.0 + Math.Exp(-x));
                // Rescales the curve so step 0 gives exactly 0 and the last step gives 1. For
                // example, with start 1000, end 31000, five steps and boundary 6, steps 0, 2 and 4
                // give 1000, 16000 and 31000.
                double sigmoid = (z - edge) / (1 - (2.0 * edge));
                _Currentms = sigmoid * (_Endms - _Startms) + _Startms;
                _CurrentStep += 1;
            }
        }

        public double Next
        {
            get
            {
                // Each read advances one step, and once all steps are used every read returns the
                // last delay, endms.
                IncrementStep();
                return _Currentms;
            }
        }
    }
}
