/*
 * Defines the kinds of entry and an interface exposing a settable invoker.
 */
using System;

using UnityEngine;
using Object = UnityEngine.Object;

namespace Triggers
{
	public enum EntryType
	{
		Value,
		Invoke,
		Variable,
		Invalid
	}

	public interface IInvokerElement
	{
		Invoker invoker { get; set; }
	}
}
