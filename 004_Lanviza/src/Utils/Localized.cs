/*
 * Wraps a value and its display name, both fixed at construction and never changed afterwards.
 * Hashing follows the value, and ToString yields the name. An implicit conversion lets the wrapper
 * stand wherever a bare T is expected.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;

namespace Lanviza.Utils
{
    public partial class Localized<T> : ObservableObject, IEquatable<Localized<T>>
    {
        public Localized(T value, string name)
        {
            Value = value;
            Name = name;
        }

        public T Value { get; }

        public string Name { get; }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            // The exact type match excludes subclasses, so only a true Localized<T> reaches the
            // typed Equals overload.
            return obj.GetType() == typeof(Localized<T>) && Equals((Localized<T>)obj);
        }

        public bool Equals(Localized<T> other)
        {
            return other is not null && EqualityComparer<T>.Default.Equals(Value, other.Value);
        }

        public override int GetHashCode()
        {
            T value = Value;

            // A null value hashes to 0, so every wrapper around null shares one hash bucket.
            if (value is null)
            {
                return 0;
            }

            return value.GetHashCode();
        }

        public static bool operator ==(Localized<T> left, Localized<T> right)
        {
            // Two nulls are equal, and a null left operand never has a method called on it.
            if (left is null)
            {
                return right is null;
            }

            return left.Equals(right);
        }

        public static bool operator !=(Localized<T> left, Localized<T> right)
        {
            return !(left == right);
        }

        public static implicit operator T(Localized<T> localized)
        {
            return localized.Value;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
