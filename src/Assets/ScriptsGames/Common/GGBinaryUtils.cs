/*
 * Reads and writes fixed binary layouts over BinaryReader and BinaryWriter, with one method per
 * supported type, so data must be read back with the same sequence of types it was written with. A
 * list is framed as a one-byte marker, an Int32 count and then the items, and a Vector3 as three
 * floats in x, y, z order. Both classes close their underlying stream on Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Random = System.Random;

public class GGBinaryReader : IDisposable
{
    private BinaryReader reader;
    public GGBinaryReader(string path)
    {
        // FileMode.Open throws if the file does not exist.
        reader = new BinaryReader(File.Open(path, FileMode.Open));
    }

    public GGBinaryReader(byte[] data)
    {
        reader = new BinaryReader(new MemoryStream(data));
    }

    /// <summary>
    /// Picks the BinaryReader call by comparing typeof(T), and the (T)(object) double cast returns
    /// the concrete result through the generic type. Any other T, such as sbyte, throws
    /// NotImplementedException.
    /// </summary>
    public T Read<T>()
    {
        Type dataType = typeof(T);
        if (dataType == typeof(int)) return (T)(object)reader.ReadInt32();
        if (dataType == typeof(long)) return (T)(object)reader.ReadInt64();
        if (dataType == typeof(ulong)) return (T)(object)reader.ReadUInt64();
        if (dataType == typeof(float)) return (T)(object)reader.ReadSingle();
        if (dataType == typeof(string)) return (T)(object)reader.ReadString();
        if (dataType == typeof(bool)) return (T)(object)reader.ReadBoolean();

        if (dataType == typeof(Vector3))
        {
            float x = reader.ReadSingle();
            float y = reader.ReadSingle();
            float z = reader.ReadSingle();
            return (T)(object)new Vector3(x,y,z);
        }

        throw new NotImplementedException("Cannot read type " + dataType + ". It's not yet implemented.");
    }

    public List<T> ReadList<T>()
    {
        var ret = new List<T>();
        // The marker byte written by GGBinaryWriter.Write(List<string>) is read and discarded
        // without being checked.
        reader.ReadByte(); // EnumMarker
        var size = reader.ReadInt32(); // Size
        for (int i = 0; i < size; ++i)   // Iterate through Data
        {
            ret.Add(Read<T>());
        }
        return ret;
    }

    /// <summary>
    /// Closing the reader closes its stream, and any later call throws because reader is null.
    /// </summary>
    public void Dispose()
    {
        reader.Close();
        reader = null;
    }
}

public class GGBinaryWriter : IDisposable
{
    public BinaryWriter writer;
    public GGBinaryWriter(string path)
    {
        // FileMode.Create overwrites an existing file, starting it empty.
        writer = new BinaryWriter(File.Open(path, FileMode.Create));
    }

    public GGBinaryWriter(BinaryWriter writer)
    {
        this.writer = writer;
    }

    public void Dispose()
    {
        writer.Close();
        writer = null;
    }

    /// <summary>
    /// Writes the layout ReadList expects: a zero marker byte, the Int32 count, then each string
    /// length-prefixed by BinaryWriter, so ReadList&lt;string&gt; restores it.
    /// </summary>
    public void Write(List<string> data)
    {
        Write((sbyte)0); // EnumMarker
        Write(data.Count);
        foreach (var s in data)
        {
            Write(s);
        }
    }

    public void Write(Vector3 data)
    {
        Write(data.x);
        Write(data.y);
        Write(data.z);
    }

    public void Write(sbyte data)
    {
        writer.Write(data);
    }
    
    public void Write(string data)
    {
        writer.Write(data);
    }

    public void Write(float data)
    {
        writer.Write(data);
    }

    public void Write(long data)
    {
        writer.Write(data);
    }

    public void Write(ulong data)
    {
        writer.Write(data);
    }

    public void Write(int data)
    {
        writer.Write(data);
    }

    public void Write(bool data)
    {
        writer.Write(data);
    }

    /// <summary>
    /// Flushes buffered bytes to the underlying stream.
    /// </summary>
    public void Save(bool sequential)
    {
        writer.Flush();
    }
}
