// Stand-in for Easy Save 2's type layer (ES2Type, ES2TypeManager and the basic value types),
// written for this build. The byte layout is this stand-in's own.
using System;
using System.Collections.Generic;
using System.Reflection;

public abstract class ES2Type
{
    public byte key;
    public int hash;
    public Type type;

    protected ES2Type(Type type)
    {
        this.type = type;
        hash = ES2TypeManager.HashOf(type);
    }

    public abstract void Write(object data, ES2Writer writer);

    public abstract object Read(ES2Reader reader);

    /// <summary>Reads a fresh value and copies its public fields into obj.</summary>
    public virtual void Read(ES2Reader reader, object obj)
    {
        object value = Read(reader);
        if (obj == null || value == null || !obj.GetType().IsInstanceOfType(value))
        {
            return;
        }
        foreach (FieldInfo f in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (!f.IsInitOnly)
            {
                f.SetValue(obj, f.GetValue(value));
            }
        }
    }
}

/// <summary>Finds every concrete ES2Type subclass with a parameterless constructor in the loaded assemblies.</summary>
public static class ES2TypeManager
{
    private static readonly object gate = new object();
    private static Dictionary<Type, ES2Type> byType;
    private static Dictionary<int, ES2Type> byHash;
    private static bool dirty = true;

    static ES2TypeManager()
    {
        AppDomain.CurrentDomain.AssemblyLoad += (s, e) => dirty = true;
    }

    public static ES2Type GetES2Type(Type type)
    {
        lock (gate)
        {
            Scan();
            return type != null && byType.TryGetValue(type, out ES2Type t) ? t : null;
        }
    }

    public static ES2Type GetES2Type(int hash)
    {
        lock (gate)
        {
            Scan();
            return byHash.TryGetValue(hash, out ES2Type t) ? t : null;
        }
    }

    /// <summary>A stable hash (FNV-1a of the full type name), the same in every run.</summary>
    internal static int HashOf(Type type)
    {
        unchecked
        {
            uint h = 2166136261;
            foreach (char c in type.FullName ?? type.Name)
            {
                h = (h ^ c) * 16777619;
            }
            return (int)h;
        }
    }

    private static void Scan()
    {
        if (!dirty)
        {
            return;
        }
        dirty = false;
        var types = new Dictionary<Type, ES2Type>();
        var hashes = new Dictionary<int, ES2Type>();
        foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
        {
            Type[] found;
            try
            {
                found = asm.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                found = e.Types;
            }
            foreach (Type t in found)
            {
                if (t == null || t.IsAbstract || t.ContainsGenericParameters || !typeof(ES2Type).IsAssignableFrom(t) || t.GetConstructor(Type.EmptyTypes) == null)
                {
                    continue;
                }
                ES2Type es2;
                try
                {
                    es2 = (ES2Type)Activator.CreateInstance(t);
                }
                catch (Exception)
                {
                    continue;
                }
                types.TryAdd(es2.type, es2);
                hashes.TryAdd(es2.hash, es2);
            }
        }
        byType = types;
        byHash = hashes;
    }
}

public sealed class ES2_float : ES2Type
{
    public ES2_float() : base(typeof(float)) { }
    public override void Write(object data, ES2Writer writer) => writer.writer.Write((float)data);
    public override object Read(ES2Reader reader) => reader.reader.ReadSingle();
}

public sealed class ES2_int : ES2Type
{
    public ES2_int() : base(typeof(int)) { }
    public override void Write(object data, ES2Writer writer) => writer.writer.Write((int)data);
    public override object Read(ES2Reader reader) => reader.reader.ReadInt32();
}
