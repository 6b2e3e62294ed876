/*
 * Exposes a settable receiver for a MonoBehaviour hook component.
 */
namespace Lanvania.Mercury
{
    public interface IMonoBehaviourHook
    {
        IMonoBehaviourHookReceiver Receiver { get; set; }
    }
}
