namespace BorePlannerLite.Models
{
    /// <summary>
    /// One saved bore plan in the list of plans: where its file is and the name it is shown by.
    /// </summary>
    public class BoreFileItem
    {
        public string BoreFilePath { get; set; }

        public string BoreFileDisplayName { get; set; }
    }
}
