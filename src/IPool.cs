/*
 * Internal pool contract that adds Revive alongside the Dispose it gets from IDisposable.
 */
using System;

internal interface IPool : IDisposable
{
	void Revive();
}
