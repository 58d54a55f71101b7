// Stand-in for the Java runtime as Mono.Android binds it (Java.Lang/IO/Nio/Util/Security, Javax.Crypto, Android.Runtime).
using System;
using System.Linq;
using System.Security.Cryptography;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IJavaObject
    {
        public Class Class => Class.FromType(GetType());

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }

        public static implicit operator Object(string value) => value == null ? null : new String(value);
    }

    public sealed class String : Object
    {
        readonly string value;

        public String(string value) => this.value = value;

        public override string ToString() => value;
    }

    public sealed class Class : Object
    {
        Class(System.Type type) => Type = type;

        public System.Type Type { get; }
        public string Name => Type.FullName;

        public static Class FromType(System.Type type) => new Class(type);

        /// <summary>
        /// The parameter types are ignored in this stub, unlike Java's getMethod, which picks the
        /// overload by them and throws NoSuchMethodException at once for a missing method; here the
        /// name is only looked up when Invoke runs.
        /// </summary>
        public Reflect.Method GetMethod(string name, params Class[] parameterTypes) => new Reflect.Method(Type, name);
    }

    public class Exception : System.Exception
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message) { }
    }
}

namespace Java.Lang.Reflect
{
    public sealed class Method : Java.Lang.Object
    {
        readonly System.Type type;
        readonly string name;

        internal Method(System.Type type, string name)
        {
            this.type = type;
            this.name = name;
        }

        public Java.Lang.Object Invoke(Java.Lang.Object obj, params Java.Lang.Object[] args)
        {
            var net = char.ToUpperInvariant(name[0]) + name.Substring(1);
            var m = type.GetMethod(net, args.Select(a => a.GetType()).ToArray());
            object r = m != null ? m.Invoke(obj, args)
                : type.GetProperty(net.StartsWith("Get") ? net.Substring(3) : net)?.GetValue(obj)
                ?? throw new NoSuchMethodException(name);
            return r as Java.Lang.Object ?? (r == null ? null : new Java.Lang.String(r.ToString()));
        }
    }

    class NoSuchMethodException : Java.Lang.Exception
    {
        public NoSuchMethodException(string name) : base(name) { }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string pathname) => AbsolutePath = System.IO.Path.GetFullPath(pathname);

        public string AbsolutePath { get; }

        public override string ToString() => AbsolutePath;
    }
}

namespace Java.Nio
{
    public sealed class ByteBuffer : Java.Lang.Object
    {
        readonly byte[] data;
        int position;

        ByteBuffer(byte[] data) => this.data = data;

        public static ByteBuffer Wrap(byte[] array) => new ByteBuffer(array);

        public int Capacity() => data.Length;

        public ByteBuffer Clear()
        {
            position = 0;
            return this;
        }

        public ByteBuffer Get(byte[] dst)
        {
            // Here too few remaining bytes throw a RuntimeException whose message is
            // BufferUnderflowException, where Java throws java.nio.BufferUnderflowException
            // itself.
            if (dst.Length > data.Length - position)
                throw new Java.Lang.RuntimeException("BufferUnderflowException");
            Array.Copy(data, position, dst, 0, dst.Length);
            position += dst.Length;
            return this;
        }
    }
}

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        public Locale(string language, string country)
        {
            Language = language;
            Country = country;
        }

        public string Language { get; }
        public string Country { get; }

        public override string ToString() => Country == "" ? Language : Language + "_" + Country;
    }
}

namespace Java.Security.Spec
{
    public interface IAlgorithmParameterSpec { }
}

namespace Java.Security
{
    public class KeyStore : Java.Lang.Object
    {
        KeyStore(string type) => Type = type;

        public string Type { get; }

        public static KeyStore GetInstance(string type) => new KeyStore(type);

        /// <summary>
        /// Does nothing in this stub, whereas Java's KeyStore.load initializes the store.
        /// </summary>
        public void Load(ILoadStoreParameter param) { }

        public interface ILoadStoreParameter { }
    }
}

namespace Javax.Crypto
{
    public interface ISecretKey
    {
        string Algorithm { get; }
    }

    public class KeyGenerator : Java.Lang.Object
    {
        readonly string algorithm;

        KeyGenerator(string algorithm) => this.algorithm = algorithm;

        public static KeyGenerator GetInstance(string algorithm, string provider) => new KeyGenerator(algorithm);

        public void Init(Java.Security.Spec.IAlgorithmParameterSpec @params) { }

        /// <summary>
        /// Always gives 32 random bytes in this stub, whatever the algorithm; the provider and the
        /// Init spec are ignored.
        /// </summary>
        public ISecretKey GenerateKey()
        {
            var key = new byte[32];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(key);
            return new SecretKey { Algorithm = algorithm, Encoded = key };
        }

        sealed class SecretKey : Java.Lang.Object, ISecretKey
        {
            public string Algorithm { get; set; }
            public byte[] Encoded { get; set; }
        }
    }
}

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable { }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }

    public static class Extensions
    {
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject => (TResult)instance;
    }
}
