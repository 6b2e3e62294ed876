namespace Lanvania.Business.Model
{
    /// <summary>
    /// One answer the student gave: which question, which attempt, and the response.
    /// </summary>
    public class ResponseData
    {
        public short AttemptNumber { get; set; }

        public short QuestionNumber { get; set; }

        public short Response { get; set; }
    }
}
