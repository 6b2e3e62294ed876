/*
 * Exposes ISessionData through one static SessionData that is created on first access, so every
 * StaticSessionData object reads and writes the same session state.
 */
using System;
using ValneRex.Enum;
using ValneRex.Framework;

namespace Lanvania.Framework.ServerCommunication
{
    public class StaticSessionData : ISessionData 
    {
        /// <summary>
        /// This field is static, so it is shared by all instances and lives for the whole process.
        /// </summary>
        private static SessionData _data;

        public StaticSessionData()
        {
        }

        /// <summary>
        /// The backing SessionData is created the first time any property or Reset is used.
        /// </summary>
        private SessionData Instance
        {
            get
            {
                if (_data == null)
                {
                    _data = new SessionData();
                }

                return _data;
            }
        }

        public string StudentName
        {
            get { return Instance.StudentName; }
            set { Instance.StudentName = value; }
        }

        public string Activity
        {
            get { return Instance.Activity; }
            set { Instance.Activity = value; }
        }

        public int DataSetNum
        {
            get { return Instance.DataSetNum; }
            set { Instance.DataSetNum = value; }
        }

        public Interface.Enum.Product Product
        {
            get { return Instance.Product; }
            set { Instance.Product = value; }
        }

        public int TimesThrough
        {
            get { return Instance.TimesThrough; }
            set { Instance.TimesThrough = value; }
        }

        public bool PrintingEnabled
        {
            get { return Instance.PrintingEnabled; }
            set { Instance.PrintingEnabled = value; }
        }

        /// <summary>
        /// Only a getter is exposed, which matches SessionData's private setter. Callers change the
        /// contents through the returned object.
        /// </summary>
        public MediaServerInfo MediaServerInfo 
        { 
            get { return Instance.MediaServerInfo; }
        }

        public EndOfSessionInfo EndOfSessionInfo 
        { 
            get { return Instance.EndOfSessionInfo; }
        }

        public bool FromReviewMenu
        {
            get { return Instance.FromReviewMenu; }
            set { Instance.FromReviewMenu = value; }
        }

        public string LevelIdentifier
        {
            get { return Instance.LevelIdentifier; }
            set { Instance.LevelIdentifier = value; }
        }
        
        public bool LevelCompleted
        {
            get { return Instance.LevelCompleted; }
            set { Instance.LevelCompleted = value; }
        }

        public string SequenceIdentifier
        {
            get { return Instance.SequenceIdentifier; }
            set { Instance.SequenceIdentifier = value; }
        }

        public Guid SessionId
        {
            get { return Instance.SessionId; }
            set { Instance.SessionId = value; }
        }

        public DateTime LastGetNextActivityTime
        {
            get { return Instance.LastGetNextActivityTime; }
            set { Instance.LastGetNextActivityTime = value; }
        }

        /// <summary>
        /// Resets values in data class.
        /// </summary>
        public void Reset()
        {
            Instance.Reset();
        }
    }
}
