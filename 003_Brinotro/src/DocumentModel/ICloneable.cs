/*
 * A typed clone contract: Clone returns T rather than a plain object.
 */
using System;

namespace Brinotro.DocumentModel
{
	public interface ICloneable<T>
	{
		T Clone();
	}
}
