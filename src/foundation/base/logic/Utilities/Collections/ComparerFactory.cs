/*
 * Hands out equality comparers chosen by the type argument: ordinal comparison for strings, an
 * IL-built comparer for enums and primitive types, and the framework default for everything else.
 * A second entry point gives a comparer that treats two values as equal only when they are the
 * same reference. Each comparer class keeps one static instance per closed generic type. The
 * primitive comparer emits its equality and hash methods once, in its private constructor, and
 * stores them as delegates that every later call runs.
 */
using System;
using System.Collections.Generic;
using System.Reflection.Emit;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Collections
{
    public static class ComparerFactory
    {
        public static IEqualityComparer<T> Create<T>()
        {
            Type type = typeof (T);
            if (type == typeof (string))
            {
                // The cast is valid because T is string in this branch, and StringComparer
                // implements IEqualityComparer<string>.
                return (IEqualityComparer<T>) StringComparer.Ordinal;
            }
            if (type.IsEnum || type.IsPrimitive)
            {
                return PrimitiveComparer<T>.Instance;
            }
            return EqualityComparer<T>.Default;
        }

        public static IEqualityComparer<T> CreateReferenceComparer<T>() where T : class
        {
            return ReferenceComparer<T>.Instance;
        }

        private class PrimitiveComparer<T> : IEqualityComparer<T>
        {
            /// <summary>
            /// A static field initializer runs once per closed type T, so the dynamic methods are
            /// emitted only once for each T.
            /// </summary>
            internal static IEqualityComparer<T> Instance = new PrimitiveComparer<T>();
            
            private delegate int AsInt(T value);

            private delegate bool Equal(T a, T b);

            private AsInt asInt;
            private Equal equal;

            private PrimitiveComparer()
            {
                Type type = typeof (T);
                CreateEqualMethod(type);
                CreateAsIntMethod(type);
            }

            private void CreateAsIntMethod(Type type)
            {
                // The owner type and the final true argument, which skips visibility checks, let
                // the emitted body run with PrimitiveComparer<T> as its owner.
                DynamicMethod dynMethod = new DynamicMethod("AsInt",
                                                            System.Reflection.MethodAttributes.Public |
                                                            System.Reflection.MethodAttributes.Static,
                                                            System.Reflection.CallingConventions.Standard,
                                                            typeof (int),
                                                            new Type[] {type}, typeof (PrimitiveComparer<T>), true);
                System.Reflection.Emit.ILGenerator ilGen = dynMethod.GetILGenerator();
                ilGen.Emit(System.Reflection.Emit.OpCodes.Ldarg_0);
                // conv.i4 narrows the argument to a 32-bit int, so a long of 0x100000005 hashes to
                // 5 and a double of 3.7 hashes to 3.
                ilGen.Emit(System.Reflection.Emit.OpCodes.Conv_I4);
                ilGen.Emit(System.Reflection.Emit.OpCodes.Ret);
                asInt = (AsInt) dynMethod.CreateDelegate(typeof (AsInt));
            }

            private void CreateEqualMethod(Type type)
            {
                DynamicMethod dynMethod = new DynamicMethod("Equals",
                                                            System.Reflection.MethodAttributes.Public |
                                                            System.Reflection.MethodAttributes.Static,
                                                            System.Reflection.CallingConventions.Standard,
                                                            typeof (bool),
                                                            new Type[] {type, type}, typeof (PrimitiveComparer<T>), true
                    );
                System.Reflection.Emit.ILGenerator ilGen = dynMethod.GetILGenerator();
                ilGen.Emit(System.Reflection.Emit.OpCodes.Ldarg_0);
                ilGen.Emit(System.Reflection.Emit.OpCodes.Ldarg_1);
                // ceq pushes 1 when the two arguments are equal and 0 otherwise, and that value is
                // returned as the bool.
                ilGen.Emit(System.Reflection.Emit.OpCodes.Ceq);
                ilGen.Emit(System.Reflection.Emit.OpCodes.Ret);
                equal = (Equal) dynMethod.CreateDelegate(typeof (Equal));
            }

            public bool Equals(T x, T y)
            {
                return this.equal(x, y);
            }

            public int GetHashCode(T obj)
            {
                return asInt(obj);
            }
        }

        private class ReferenceComparer<T> : IEqualityComparer<T> where T : class
        {
            internal static IEqualityComparer<T> Instance = new ReferenceComparer<T>();

            private ReferenceComparer()
            {
            }

            public bool Equals(T x, T y)
            {
                // Two null references compare as equal here.
                return object.ReferenceEquals(x, y);
            }

            public int GetHashCode(T obj)
            {
                // Equal results from Equals only happen for the same object, so its own hash code
                // always agrees with that equality.
                return obj.GetHashCode();
            }
        }
    }
}
