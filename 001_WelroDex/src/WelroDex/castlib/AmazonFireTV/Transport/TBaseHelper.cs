/*
 * Provides static three-way comparisons for booleans, doubles, strings and arbitrary objects;
 * false orders before true.
 */
using System;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;
namespace WelroDex.castlib.AmazonFireTV.Transport
{
	public static class TBaseHelper
	{
		public static int compareTo(bool a, bool b)
		{
			if (!a)
			{
				if (a != b)
					return -1;
				return 0;
			}
			else
			{
				if (a != b)
					return 1;
				return 0;
			}
		}

		public static int compareTo(double a, double b)
		{
			// If either value is NaN, neither test holds, so compareTo(NaN, 1.0) returns 0.
			if (a < b)
			{
				return -1;
			}
			else if (b < a)
			{
				return 1;
			}
			else
				return 0;
		}

		public static int compareTo(string a, string b)
		{
			return a.CompareTo(b);
		}
		/// <summary>
		/// When both objects are TComparable, their own comparison is used; otherwise they compare
		/// by ToString text, so the ints 5 and 10 compare as "5" against "10", giving a positive
		/// result.
		/// </summary>
		public static int compareTo(object a, object b)
		{
			if (a is TComparable && b is TComparable)
				return ((TComparable)a).CompareTo((TComparable)b);
			return compareTo(a.ToString(), b.ToString());
		}
	}
}
