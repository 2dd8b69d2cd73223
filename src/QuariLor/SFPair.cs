/*
 * Mutable holder that keeps two values of possibly different types together.
 */
namespace QuariLor
{
	internal class SFPair<T1,T2>
	{
		public T1 First;
		public T2 Second;

		public SFPair( T1 first, T2 second )
    	{
        First = first;
        Second = second;
    	}
	}
}
