/*
 * Gives base URIs for the sequencer, manager, log and student data APIs, plus a settable
 * environment prefix.
 */
using System;

namespace Lanvania.Framework.ServerCommunication
{
    public interface ICloudUrlProvider
    {
        Uri SequencerApi { get; }
        Uri ManagerApi { get; }
        Uri LogApi { get; }
        Uri StudentDataApi { get; }

        string EnvironmentPrefix { get; set; }
    }
}
