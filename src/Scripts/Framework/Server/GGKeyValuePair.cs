namespace BrataRen.MergeDragons
{
    // One file of a server action: its name and its json data
    public class GGKeyValuePair
    {
        public string key { get; set; }
        public string value { get; set; }
    }
}
