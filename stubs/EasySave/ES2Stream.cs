// Stand-in for Easy Save 2's ES2Writer and ES2Reader, written for this build: a value is written
// as its ES2Type's body (no header), an array as an int length followed by the elements.
using System;
using System.IO;
using System.Text;

public class ES2Writer : IDisposable
{
    public BinaryWriter writer;

    public ES2Writer(Stream stream)
    {
        writer = new BinaryWriter(stream, Encoding.UTF8, true);
    }

    /// <summary>Writes data through the ES2Type of its runtime type.</summary>
    public void Write<T>(T data)
    {
        Type t = data == null ? typeof(T) : data.GetType();
        ES2Lookup.TypeOf(t).Write(data, this);
    }

    public void Write<T>(T[] data)
    {
        ES2Type es2 = ES2Lookup.TypeOf(typeof(T));
        writer.Write(data.Length);
        foreach (T item in data)
        {
            es2.Write(item, this);
        }
    }

    public void Dispose()
    {
        writer.Flush();
        writer.Dispose();
    }
}

public class ES2Reader : IDisposable
{
    public BinaryReader reader;

    public ES2Reader(Stream stream)
    {
        reader = new BinaryReader(stream, Encoding.UTF8, true);
    }

    public T Read<T>()
    {
        return (T)ES2Lookup.TypeOf(typeof(T)).Read(this);
    }

    /// <summary>Reads into an existing object (e.g. a component) with the given type.</summary>
    public void Read<T>(ES2Type type, T obj)
    {
        type.Read(this, obj);
    }

    public T[] ReadArray<T>(ES2Type type)
    {
        var result = new T[reader.ReadInt32()];
        for (int i = 0; i < result.Length; i++)
        {
            result[i] = (T)type.Read(this);
        }
        return result;
    }

    public void Dispose()
    {
        reader.Dispose();
    }
}

internal static class ES2Lookup
{
    internal static ES2Type TypeOf(Type t)
    {
        return ES2TypeManager.GetES2Type(t) ?? throw new InvalidOperationException("Easy Save: no ES2Type for " + t.FullName);
    }
}
