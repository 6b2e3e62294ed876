/*
 * Defines an event payload that carries a page number, a threshold record for grading performance
 * metrics with a fixed set of shared predefined instances, and a plain request descriptor whose
 * properties are all virtual.
 */
using System;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace ValneRex.Framework
{

    /// <summary>
    /// Event args that fire after a audio plays through in the ThumbnailPlayer
    /// </summary>
    public class PageAudioEventArgs : EventArgs
    {
        /// <summary>
        /// The page number corresponding to the audio
        /// </summary>
        public int PageNumber { get; set; }

        /// <summary>
        /// Event args that fire after a audio plays through in the ThumbnailPlayer
        /// </summary>
        /// <param name="pageNumber">Page number that the audio corresponds to</param>
        public PageAudioEventArgs(int pageNumber)
        {
            // The page number is stored as given; it is not checked against any range.
            PageNumber = pageNumber;
        }
    }

    /// <summary>
    /// Three integer cutoffs grade a metric, and the direction of LowerIsBetter decides whether the
    /// cutoffs rise or fall.
    /// </summary>
    public class MeasurementStandards
    {
        public string Description { get; set; }
        public string Units { get; set; }
        /// <summary>
        /// When true, the cutoffs ascend, as in WebGlTotalLoadTime with 60000 &lt; 150000 &lt;
        /// 210000. When false, they descend, as in MediaThroughput with 512 &gt; 256 &gt; 128.
        /// </summary>
        public bool LowerIsBetter { get; set; }

        /// <summary>
        /// Cutoffs are whole numbers in this instance's Units, so 210000 ms means 210 seconds.
        /// </summary>
        public int OptimalCutoff { get; set; }
        public int AcceptableCutoff { get; set; }
        public int SubOptimalCutoff { get; set; }

        public override string ToString()
        {
            // Units and LowerIsBetter are left out of the text, so ManagerApiRoundTrip prints
            // "Manager API round trip time standards. Optimal cutoff: 100. Acceptable Cutoff: 500.
            // Suboptimal Cutoff 2000".
            return string.Format("{0} standards. Optimal cutoff: {1}. Acceptable Cutoff: {2}. Suboptimal Cutoff {3}", Description, OptimalCutoff, AcceptableCutoff, SubOptimalCutoff);
        }

        /// <summary>
        /// The field itself is readonly, but the object's setters are public. Any assignment to a
        /// property of this shared instance is therefore seen by every caller.
        /// </summary>
        public static readonly MeasurementStandards WebGlTotalLoadTime = new MeasurementStandards
        {
            Description = "Web GL Total load time",
            Units = "ms",
            LowerIsBetter = true,
            OptimalCutoff = 60000,
            AcceptableCutoff = 150000,
            SubOptimalCutoff = 210000
        };

        public static readonly MeasurementStandards WebGlJavascriptDownloadTime = new MeasurementStandards
        {
            Description = "Web GL Javascript download time",
            Units = "ms",
            LowerIsBetter = true,
            OptimalCutoff = 20000,
            AcceptableCutoff = 40000,
            SubOptimalCutoff = 60000
        };

        public static readonly MeasurementStandards ActivityDownloadMediaTime = new MeasurementStandards
        {
            Description = "Activity Download Media Time",
            Units = "ms",
            LowerIsBetter = true,
            OptimalCutoff = 5000,
            AcceptableCutoff = 10000,
            SubOptimalCutoff = 15000
        };

        public static readonly MeasurementStandards TotalActivityLoadTime = new MeasurementStandards
        {
            Description = "Total Activity Load Time",
            Units = "ms",
            LowerIsBetter = true,
            OptimalCutoff = 10000,
            AcceptableCutoff = 15000,
            SubOptimalCutoff = 20000
        };

        /// <summary>
        /// This is the only predefined instance where a higher value is better. It is measured in
        /// Kb/s, so its cutoffs fall from 512 to 128.
        /// </summary>
        public static readonly MeasurementStandards MediaThroughput = new MeasurementStandards
        {
            Description = "MediaThroughput",
            Units = "Kb/s",
            LowerIsBetter = false,
            OptimalCutoff = 512,
            AcceptableCutoff = 256,
            SubOptimalCutoff = 128
        };

        public static readonly MeasurementStandards GetNextActivityRoundTrip = new MeasurementStandards
        {
            Description = "Get Next Activity round trip time",
            Units = "ms",
            LowerIsBetter = true,
            OptimalCutoff = 1000,
            AcceptableCutoff = 2000,
            SubOptimalCutoff = 4000,
        };

        /// <summary>
        /// It uses the same 1000/2000/4000 ms thresholds as GetNextActivityRoundTrip.
        /// </summary>
        public static readonly MeasurementStandards ActivtyCompletedRoundTrip = new MeasurementStandards
        {
            Description = "Activity Completed round trip time",
            Units = "ms",
            LowerIsBetter = true,
            OptimalCutoff = 1000,
            AcceptableCutoff = 2000,
            SubOptimalCutoff = 4000,
        };

        /// <summary>
        /// Its cutoffs widen unevenly, with a 5x step followed by a 4x step, unlike the doubling
        /// used for the other round trips.
        /// </summary>
        public static readonly MeasurementStandards ManagerApiRoundTrip = new MeasurementStandards
        {
            Description = "Manager API round trip time",
            Units = "ms",
            LowerIsBetter = true,
            OptimalCutoff = 100,
            AcceptableCutoff = 500,
            SubOptimalCutoff = 2000,
        };
    }

    /// <summary>
    /// Each property is virtual, so a subclass can replace how any of them is stored or computed.
    /// </summary>
    public class RequestInfo
    {
        public virtual string Url { get; set; }
        
        public virtual float Progress { get; set; }
        
        public virtual NetworkFetchType FetchType { get; set; }
        
        public virtual int Size { get; set; }
    }
}
