/*
 * Static wrappers over Unity's Vector2, Vector3 and Vector4 arithmetic, products, length,
 * normalizing, interpolation, equality and fixed direction constants, each tagged as a Condition
 * when it returns bool and an Action otherwise. The leading number in each bracketed marker of a
 * format string matches the position of the parameter it stands for, and the methods hold no
 * state.
 */
using System;
using UnityEngine;

using Triggers;

public static class Vector2Funcs
{
	[Action("Vector2", "Add",
		"[0:vec]+[1:vec]")]
	public static Vector2 Add(Vector2 lhs, Vector2 rhs)
	{
		// Adds component by component: (1, 2) + (3, 4) gives (4, 6).
		return lhs + rhs;
	}

	[Action("Vector2", "Subtract",
		 "[0:vec]-[1:vec]")]
	public static Vector2 Subtract(Vector2 lhs, Vector2 rhs)
	{
		return lhs - rhs;
	}

	[Action("Vector2", "Multiply",
		 "[0:vec]*[1:scalar]")]
	public static Vector2 Multiply(Vector2 lhs, float rhs)
	{
		// Scales every component by the same float: (1, 2) * 3 gives (3, 6).
		return lhs * rhs;
	}

	[Action("Vector2", "Divide",
		 "[0:vec]/[1:scalar]")]
	public static Vector2 Divide(Vector2 lhs, float rhs)
	{
		// Each component is divided by rhs; a zero rhs follows float rules and gives infinities,
		// or NaN for zero components, instead of throwing.
		return lhs / rhs;
	}

	[Action("Vector2", "Dot",
		 "Dot([0:lhs], [1:rhs])")]
	public static float Dot(Vector2 lhs, Vector2 rhs)
	{
		// Sum of component products: (1, 2) and (3, 4) give 3 + 8 = 11.
		return Vector2.Dot(lhs, rhs);
	}

	[Action("Vector2", "Magnitude",
		 "Magnitude of [0:vec]")]
	public static float Magnitude(Vector2 vec)
	{
		// Euclidean length: (3, 4) gives 5.
		return vec.magnitude;
	}

	[Action("Vector2", "Normalize",
		 "Normalize([0:vec])")]
	public static Vector2 Normalize(Vector2 vec)
	{
		// Scales to length 1, so (3, 4) becomes (0.6, 0.8); Unity returns the zero vector when the
		// length is too small to divide by.
		return vec.normalized;
	}

	[Action("Vector2", "Negate",
		 "-[0:vec]")]
	public static Vector2 Negate(Vector2 vec)
	{
		return -vec;
	}

	[Action("Vector2", "Lerp",
		 "Lerp([0:from], [1:to], [2:t])")]
	public static Vector2 Lerp(Vector2 from, Vector2 to, float t)
	{
		// t is clamped to the range 0 to 1: from (0, 0) to (10, 0) with t 0.25 gives (2.5, 0), and
		// t 1.5 gives (10, 0).
		return Vector2.Lerp(from, to, t);
	}

	[Condition("Vector2", "Equals",
		 "[0:vec]==[1:vec]")]
	public static bool Equal(Vector2 lhs, Vector2 rhs)
	{
		// Unity's vector == is approximate, so vectors differing only by tiny float error count as
		// equal.
		return lhs == rhs;
	}
	
	[Condition("Vector2", "Not Equals",
		 "[0:vec]!=[1:vec]")]
	public static bool NotEquals(Vector2 lhs, Vector2 rhs)
	{
		return lhs != rhs;
	}

	[Action("Vector2", "Zero",
		 "Vector2.Zero")]
	public static Vector2 Zero()
	{
		return Vector2.zero;
	}

	[Action("Vector2", "One",
		 "Vector2.One")]
	public static Vector2 One()
	{
		return Vector2.one;
	}
	
	[Action("Vector2", "Up",
		  "Vector2.Up")]
	public static Vector2 Up()
	{
		return Vector2.up;
	}

	[Action("Vector2", "Right",
		 "Vector2.Right")]
	public static Vector2 Right()
	{
		return Vector2.right;
	}
}

public static class Vector3Funcs
{
	[Action("Vector3", "Add",
		"[0:vec]+[1:vec]")]
	public static Vector3 Add(Vector3 lhs, Vector3 rhs)
	{
		return lhs + rhs;
	}

	[Action("Vector3", "Subtract",
		 "[0:vec]-[1:vec]")]
	public static Vector3 Subtract(Vector3 lhs, Vector3 rhs)
	{
		return lhs - rhs;
	}

	[Action("Vector3", "Multiply",
		 "[0:vec]*[1:scalar]")]
	public static Vector3 Multiply(Vector3 lhs, float rhs)
	{
		return lhs * rhs;
	}

	[Action("Vector3", "Divide",
		 "[0:vec]/[1:scalar]")]
	public static Vector3 Divide(Vector3 lhs, float rhs)
	{
		return lhs / rhs;
	}

	[Action("Vector3", "Dot",
		 "Dot([0:lhs], [1:rhs])")]
	public static float Dot(Vector3 lhs, Vector3 rhs)
	{
		return Vector3.Dot(lhs, rhs);
	}

	[Action("Vector3", "Cross",
		 "Cross([0:lhs], [1:rhs])")]
	public static Vector3 Cross(Vector3 lhs, Vector3 rhs)
	{
		// Cross((1, 0, 0), (0, 1, 0)) gives (0, 0, 1); swapping the arguments flips the sign of
		// the result.
		return Vector3.Cross(lhs, rhs);
	}

	[Action("Vector3", "Magnitude",
		 "Magnitude of [0:vec]")]
	public static float Magnitude(Vector3 vec)
	{
		return vec.magnitude;
	}

	[Action("Vector3", "Normalize",
		 "Normalize([0:vec])")]
	public static Vector3 Normalize(Vector3 vec)
	{
		return vec.normalized;
	}

	[Action("Vector3", "Negate",
		 "-[0:vec]")]
	public static Vector3 Negate(Vector3 vec)
	{
		return -vec;
	}

	[Action("Vector3", "Lerp",
		 "Lerp([0:from], [1:to], [2:t])")]
	public static Vector3 Lerp(Vector3 from, Vector3 to, float t)
	{
		// Same clamped interpolation as the Vector2 form, applied per component.
		return Vector3.Lerp(from, to, t);
	}

	[Condition("Vector3", "Equals",
		 "[0:vec]==[1:vec]")]
	public static bool Equal(Vector3 lhs, Vector3 rhs)
	{
		// Approximate like the Vector2 form, so tiny float differences still count as equal.
		return lhs == rhs;
	}

	[Condition("Vector3", "Not Equals",
		 "[0:vec]!=[1:vec]")]
	public static bool NotEquals(Vector3 lhs, Vector3 rhs)
	{
		return lhs != rhs;
	}

	[Action("Vector3", "Zero",
		 "Vector3.Zero")]
	public static Vector3 Zero()
	{
		// Vectors are structs, so each caller gets its own value and may change it freely.
		return Vector3.zero;
	}

	[Action("Vector3", "One",
		 "Vector3.One")]
	public static Vector3 One()
	{
		return Vector3.one;
	}

	[Action("Vector3", "Up",
		 "Vector3.Up")]
	public static Vector3 Up()
	{
		return Vector3.up;
	}

	[Action("Vector3", "Down",
		 "Vector3.Down")]
	public static Vector3 Down()
	{
		return Vector3.down;
	}

	[Action("Vector3", "Forward",
		 "Vector3.Forward")]
	public static Vector3 Forward()
	{
		return Vector3.forward;
	}

	[Action("Vector3", "Back",
		 "Vector3.Back")]
	public static Vector3 Back()
	{
		return Vector3.back;
	}

	[Action("Vector3", "Right",
		 "Vector3.Right")]
	public static Vector3 Right()
	{
		return Vector3.right;
	}

	[Action("Vector3", "Left",
		 "Vector3.Left")]
	public static Vector3 Left()
	{
		return Vector3.left;
	}
}

public static class Vector4Funcs
{
	[Action("Vector4", "Add",
		"[0:vec]+[1:vec]")]
	public static Vector4 Add(Vector4 lhs, Vector4 rhs)
	{
		return lhs + rhs;
	}

	[Action("Vector4", "Subtract",
		 "[0:vec]-[1:vec]")]
	public static Vector4 Subtract(Vector4 lhs, Vector4 rhs)
	{
		return lhs - rhs;
	}

	[Action("Vector4", "Multiply",
		 "[0:vec]*[1:scalar]")]
	public static Vector4 Multiply(Vector4 lhs, float rhs)
	{
		return lhs * rhs;
	}

	[Action("Vector4", "Divide",
		 "[0:vec]/[1:scalar]")]
	public static Vector4 Divide(Vector4 lhs, float rhs)
	{
		// As with the smaller vectors, a zero rhs gives infinities or NaN per component rather
		// than an exception.
		return lhs / rhs;
	}

	[Action("Vector4", "Dot",
		 "Dot([0:lhs], [1:rhs])")]
	public static float Dot(Vector4 lhs, Vector4 rhs)
	{
		return Vector4.Dot(lhs, rhs);
	}

	[Action("Vector4", "Magnitude",
		 "Magnitude of [0:vec]")]
	public static float Magnitude(Vector4 vec)
	{
		// Four-component length: (1, 1, 1, 1) gives 2.
		return vec.magnitude;
	}

	[Action("Vector4", "Normalize",
		 "Normalize([0:vec])")]
	public static Vector4 Normalize(Vector4 vec)
	{
		return vec.normalized;
	}

	[Action("Vector4", "Negate",
		 "-[0:vec]")]
	public static Vector4 Negate(Vector4 vec)
	{
		// Flips each component's sign: (1, -2, 0, 3) gives (-1, 2, 0, -3).
		return -vec;
	}

	[Action("Vector4", "Lerp",
		 "Lerp([0:from], [1:to], [2:t])")]
	public static Vector4 Lerp(Vector4 from, Vector4 to, float t)
	{
		// t is clamped between 0 and 1, like the other Lerp wrappers.
		return Vector4.Lerp(from, to, t);
	}

	[Condition("Vector4", "Equals",
		 "[0:vec]==[1:vec]")]
	public static bool Equal(Vector4 lhs, Vector4 rhs)
	{
		return lhs == rhs;
	}

	[Condition("Vector4", "Not Equals",
		 "[0:vec]!=[1:vec]")]
	public static bool NotEquals(Vector4 lhs, Vector4 rhs)
	{
		return lhs != rhs;
	}

	[Action("Vector4", "Zero",
		 "Vector4.Zero")]
	public static Vector4 Zero()
	{
		return Vector4.zero;
	}
}
