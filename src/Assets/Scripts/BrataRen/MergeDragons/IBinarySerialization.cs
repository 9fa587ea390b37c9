namespace BrataRen.MergeDragons
{
    //Interface for writing and reading save data in the binary save files
    public interface IBinarySerialization
    {
        void Write(GGBinaryWriter w);
        void Read(GGBinaryReader r);
    }
}
