namespace ValneRex.Framework
{
    public static class PausableExtensions
    {

        /// <summary>
        /// Internal method for starting a Pausable.  If HasStartBeenCalled is false and IsPaused is false, 
        /// this Pausable's OnStart will be called and HasStartBeenCalled and HasOnStartedBeenCalled will be set to true.
        /// 
        /// Otherwise, neither the Pausable's nor HasOnStartedBeenCalled will be touched.
        /// 
        /// HasStartBeenCalled is set to true unconditionally.
        /// </summary>
        /// <param name="pausable">The pausable object to start</param>
        /// <returns>True only if pausable.OnStart was called.</returns>
        public static bool _internal_Start(this IPausable pausable)
        {
            if (pausable == null)
            {
                return false;
            }

            bool result = false;

            // A start requested while paused only records HasStartBeenCalled. OnStart is then
            // deferred until Resume brings PauseCount back to 0.
            if (!pausable.HasStartBeenCalled && !pausable.IsPaused)
            {
                pausable.OnStart();
                result = true;
                pausable.HasOnStartedBeenCalled = true;
            }
            
            pausable.HasStartBeenCalled = true;
            
            return result;
        }

        /// <summary>
        /// This function stops the pausable.  After this function is called, Start() can be called again
        /// and will behave as advertised.
        /// </summary>
        /// <param name="pausable">The pausable object</param>
        /// <returns>True if this object had been started and its OnStart called</returns>
        public static bool Stop(this IPausable pausable)
        {
            if (pausable == null)
            {
                return false;
            }

            bool result = false;

            // OnStop runs only if OnStart really ran, so a deferred start that never happened is
            // not stopped.
            if (pausable.HasOnStartedBeenCalled)
            {
                pausable.OnStop();
                result = true;
            }

            // Clearing both flags lets a later start call OnStart again.
            pausable.HasStartBeenCalled = false;
            pausable.HasOnStartedBeenCalled = false;

            return result;
        }

        /// <summary>
        /// This function should be called when a pausable has finished (if its operation is finite).
        /// 
        /// Most importantly, this function sets the flag that tells that pausable to start. This way
        /// the pausable can be started again with no additional work.
        /// </summary>
        /// <param name="pausable">The pausable object</param>
        public static void Completed(this IPausable pausable)
        {
            if (pausable == null)
            {
                return;
            }

            pausable.HasStartBeenCalled = false;
            pausable.HasOnStartedBeenCalled = false;
        }

        /// <summary>
        /// This function "pauses" the pausable by incrementing its pause count.  The pause count is how 
        /// pausable objects are resumed and paused after they have gotten .  If a Pausable is paused
        /// multiple times it must be resumed the same amount of times before it can actually 
        /// be resumed.
        /// 
        /// This same behavior is required for Resume()
        /// </summary>
        /// <param name="pausable">The pausable</param>
        /// <returns>True only if OnPause was called.</returns>
        public static bool Pause(this IPausable pausable)
        {
            if (pausable == null)
            {
                return false;
            }

            bool result = false;

            // OnPause fires only if currently playing, but the count always rises, so every Pause
            // still needs a matching Resume.
            if (pausable.IsPlaying)
            {
                pausable.OnPause();
                result = true;
            }

            pausable.PauseCount++;

            return result;
        }

        /// <summary>
        /// This function "resumes" the pausable by decrementing its pause count. The pause count 
        /// is how pausable objects are resumed and paused after they have gotten .  If a Pausable 
        /// is paused multiple times it must be resumed the same amount of times before it can 
        /// actually be resumed.
        /// 
        /// This same behavior is required for Pause()
        /// </summary>
        /// <param name="pausable">The pausable</param>
        /// <returns>True if the pausable's OnResume or OnStart was called</returns>
        public static bool Resume(this IPausable pausable)
        {
            if (pausable == null)
            {
                return false;
            }

            bool result = false;
            // Example: two Pauses give a count of 2. The first Resume brings it to 1 with no
            // callback, and the second brings it to 0 and calls OnResume. An extra Resume at 0
            // drops the count to -1, which is clamped back to 0 with no callback.
            pausable.PauseCount--;

            if (pausable.PauseCount < 0)
            {
                pausable.PauseCount = 0;
            }

            else if (pausable.PauseCount == 0)
            {
                if (pausable.HasStartBeenCalled)
                {
                    if (pausable.HasOnStartedBeenCalled)
                    {
                        pausable.OnResume();
                        result = true;
                    }
                    else
                    {
                        // This is the start deferred by _internal_Start while paused.
                        pausable.OnStart();
                        pausable.HasOnStartedBeenCalled = true;
                        result = true;
                    }
                }
            }

            return result;
        }
    }
}
