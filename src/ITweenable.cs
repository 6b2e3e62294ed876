/// <summary>
/// Tweens in or out, with optional time and a delay that defaults to zero, loops, or stops.
/// </summary>
public interface ITweenable
{
    void TweenIn();

    void TweenIn(float time, float delay = 0f);

    void TweenOut();

    void TweenOut(float time, float delay = 0f);

    void StartTweenLoop();

    void StartTweenLoop(float time);

    void StopTween();
}
