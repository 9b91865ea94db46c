// Stand-in for java.lang: the Java exceptions the app catches or throws, and StringBuilder.
namespace Java.Lang
{
    public class Throwable : System.Exception
    {
        public Throwable()
        {
        }

        public Throwable(string message) : base(message)
        {
        }
    }

    public class Exception : Throwable
    {
        public Exception()
        {
        }

        public Exception(string message) : base(message)
        {
        }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException()
        {
        }

        public RuntimeException(string message) : base(message)
        {
        }
    }

    public class SecurityException : RuntimeException
    {
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string message) : base(message)
        {
        }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message) : base(message)
        {
        }
    }

    /// <summary>java.lang.StringBuilder: a growing sequence of characters.</summary>
    public sealed class StringBuilder : Object
    {
        private readonly System.Text.StringBuilder _builder = new System.Text.StringBuilder();

        /// <summary>
        /// A null string appends nothing here, as with System.Text.StringBuilder, whereas
        /// java.lang.StringBuilder appends the four letters null.
        /// </summary>
        public StringBuilder Append(string value)
        {
            _builder.Append(value);
            return this;
        }

        public StringBuilder Append(long value)
        {
            _builder.Append(value);
            return this;
        }

        public StringBuilder Append(int value)
        {
            _builder.Append(value);
            return this;
        }

        public override string ToString() => _builder.ToString();
    }
}

namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message)
        {
        }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message)
        {
        }
    }
}

namespace Java.Lang
{
    public class NullPointerException : RuntimeException
    {
        public NullPointerException(string message) : base(message)
        {
        }
    }
}
