namespace Telbeno.Zalsatia.Helper
{
    /// <summary>The text a progress report carries ("MarkingDoc (3 of 10)").</summary>
    public class ProgressUserState
    {
        public string UserState { get; set; }
        public bool DisableCancel { get; set; }
    }
}
