/*
 * Reports readiness, creates a disposable monkey handle and exposes its transform.
 */
using System;
using UnityEngine;

namespace Lanvania.Mercury
{
    public interface IMonkeyFactory : SelvoVel.IReady
    {
        IDisposable Create();

        Transform GetMonkeyTransform();
    }
}
