namespace Quarovan.Standard.Project
{
    /// <summary>
    /// Project information: the three title lines of a project.
    /// </summary>
    public class Project
    {
        public string Title1 { get; set; }
        public string Title2 { get; set; }
        public string Title3 { get; set; }
    }
}
