using System;
using System.Collections.Generic;

namespace ValneRex.WireEntities
{
    /// <summary>
    /// One section of a test as the server sends it: its questions and how it is scored.
    /// </summary>
    public class TestSection
    {
        private string testSectionInstanceId;
        public string TestSectionInstanceId
        {
            get { return this.testSectionInstanceId; }
            set { this.testSectionInstanceId = value; }
        }

        /// <summary>
        /// The wire name of the test type; GetTestTypeEnum turns it into a TestType.
        /// </summary>
        private string testType;
        public string TestType
        {
            get { return this.testType; }
            set { this.testType = value; }
        }

        /// <summary>
        /// Share of the questions that must be answered before the section may end.
        /// </summary>
        private double minimumPortion;
        public double MinimumPortion
        {
            get { return this.minimumPortion; }
            set { this.minimumPortion = value; }
        }

        /// <summary>
        /// The server's time when the section was sent.
        /// </summary>
        private DateTime serverDateTime;
        public DateTime ServerDateTime
        {
            get { return this.serverDateTime; }
            set { this.serverDateTime = value; }
        }

        private ICollection<TestQuestion> testQuestions;
        public ICollection<TestQuestion> TestQuestions
        {
            get { return this.testQuestions; }
            set { this.testQuestions = value; }
        }
    }
}
