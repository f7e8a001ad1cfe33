/*
 * Sends log lines either to the console or to an in-memory buffer, chosen by a static mode that
 * starts as console. Get returns everything buffered so far. Each overload formats its arguments
 * the same way in both modes.
 */
using System;
using System.Text;

namespace HumanRadar.Utils
{
    public static class LogUtil
    {
        private static readonly StringBuilder sb = new StringBuilder();

        private static Type type = Type.Console;

        public static String Get()
        {
            return sb.ToString();
        }

        /// <summary>
        /// Affects only later calls; lines logged while in console mode are not kept in the buffer.
        /// </summary>
        public static void SetType(Type _type)
        {
            type = _type;
        }

        /// <summary>
        /// The text is written as-is, so braces in it are not read as placeholders.
        /// </summary>
        public static void Log(String value)
        {
            if (type == Type.Console)
            {
                System.Console.WriteLine(value);
            }
            else
            {
                sb.Append(value).AppendLine();
            }
        }

        public static void Log(String format, object obj)
        {
            if (type == Type.Console)
            {
                System.Console.WriteLine(format, obj);
            }
            else
            {
                sb.AppendFormat(format, obj).AppendLine();
            }
        }

        public static void Log(String format, object obj1, object obj2)
        {
            if (type == Type.Console)
            {
                System.Console.WriteLine(format, obj1, obj2);
            }
            else
            {
                sb.AppendFormat(format, obj1, obj2).AppendLine();
            }
        }

        public static void Log(String format, object obj1, object obj2, object obj3)
        {
            if (type == Type.Console)
            {
                System.Console.WriteLine(format, obj1, obj2, obj3);
            }
            else
            {
                sb.AppendFormat(format, obj1, obj2, obj3).AppendLine();
            }
        }

        /// <summary>
        /// Taken for four or more arguments, passed to the format as one array.
        /// </summary>
        public static void Log(String format, params object[] obj)
        {
            if (type == Type.Console)
            {
                System.Console.WriteLine(format, obj);
            }
            else
            {
                sb.AppendFormat(format, obj).AppendLine();
            }
        }

        public enum Type
        {
            Console = 0,
            String = 1,
        }
    }
}
