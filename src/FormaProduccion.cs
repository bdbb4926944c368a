/*
 * Declares an internal int-backed enum with two members.
 */
using Induxsoft.Data;

namespace blFlujoDocumentos
{
	internal enum FormaProduccion:int
    {
        /// <summary>
        /// No explicit values, so EnDemanda is 0 and Completa is 1.
        /// </summary>
        EnDemanda, Completa
    }
}
