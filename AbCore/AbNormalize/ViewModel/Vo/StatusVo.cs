namespace AbNormalize.ViewModel.Vo
{
    /// <summary>
    /// The outcome of one normalization.
    /// </summary>
    public class StatusVo
    {
        /// <summary>
        /// What went wrong, when <see cref="HasError"/> is set.
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// True when the file could not be normalized and was left as it was.
        /// </summary>
        public bool HasError { get; set; }
    }
}
