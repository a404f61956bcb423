using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// Plays the native host: reads calls from standard input, one a line, the entry point's name and its
/// arguments separated by tabs, and calls Module1 as the host does. An argument that starts with @ is
/// a buffer of 255 characters, its text padded with blanks and ended with a zero; int* and bool* point
/// at a value of 0. After each call it prints the code and every buffer and value.
/// </summary>
internal static unsafe class Program
{
    private static void Main()
    {
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] parts = line.Split('\t');
            if (parts[0].Length == 0)
            {
                continue;
            }
            List<IntPtr> memory = new List<IntPtr>();
            try
            {
                MethodInfo method = typeof(Module1).GetMethod(parts[0], BindingFlags.Static | BindingFlags.NonPublic)
                    ?? throw new MissingMethodException("Module1", parts[0]);
                ParameterInfo[] parameters = method.GetParameters();
                object[] arguments = new object[parameters.Length];
                List<(string Name, IntPtr Value, Type Type)> outputs = new List<(string, IntPtr, Type)>();
                for (int index = 0; index < parameters.Length; index++)
                {
                    Type type = parameters[index].ParameterType;
                    string argument = index + 1 < parts.Length ? parts[index + 1] : "";
                    if (type == typeof(int))
                    {
                        arguments[index] = int.Parse(argument);
                        continue;
                    }
                    IntPtr value;
                    if (type == typeof(sbyte*))
                    {
                        string text = argument.StartsWith('@') ? argument.Substring(1).PadRight(255) : argument;
                        byte[] bytes = Encoding.Default.GetBytes(text + "\0");
                        value = Marshal.AllocHGlobal(bytes.Length);
                        Marshal.Copy(bytes, 0, value, bytes.Length);
                    }
                    else
                    {
                        value = Marshal.AllocHGlobal(sizeof(int));
                        Marshal.WriteInt32(value, 0);
                    }
                    memory.Add(value);
                    arguments[index] = Pointer.Box(value.ToPointer(), type);
                    if (type != typeof(sbyte*) || argument.StartsWith('@'))
                    {
                        outputs.Add((parameters[index].Name, value, type));
                    }
                }
                Console.WriteLine(parts[0] + " = " + method.Invoke(null, arguments));
                foreach ((string name, IntPtr value, Type type) in outputs)
                {
                    object shown = type == typeof(int*) ? Marshal.ReadInt32(value)
                        : type == typeof(bool*) ? Marshal.ReadByte(value) != 0
                        : Marshal.PtrToStringUTF8(value).TrimEnd(' ');
                    Console.WriteLine("  " + name + " = " + shown);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(parts[0] + ": " + (ex.InnerException ?? ex).Message);
            }
            finally
            {
                memory.ForEach(Marshal.FreeHGlobal);
            }
        }
    }
}
