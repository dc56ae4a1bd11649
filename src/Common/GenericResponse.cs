namespace UserAttendanceCommon
{
    /// <summary>
    /// Body of every module response: a message, the result (one document or a page of them) and
    /// the count of all matches.
    /// </summary>
    public class GenericResponse
    {
        public string Message { get; set; }
        public object Result { get; set; }
        public long TotalCount { get; set; }
    }
}
