/*
 * Lets a type expose a read-only key of any type, hidden from COM.
 */
using System;
using System.Runtime.InteropServices;

namespace OBDAVIAWizard
{
	[ComVisibleAttribute(false)]
	public interface IIndexable<TKey>
	{
		TKey Index { get; }
	}
}
