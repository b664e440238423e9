/*
 * Declares an exception type that derives directly from System.Exception and adds nothing but
 * constructors.
 */
using System;

namespace Talnevan.Search.Thesaurus.Generation.Dom.Exception
{
	public class ExceptioinReplacementTs : System.Exception
	{
		public ExceptioinReplacementTs()
		{
		}

		public ExceptioinReplacementTs(string pErrorMsg) : base(pErrorMsg)
		{		
		}

        /// <summary>
        /// Passes the cause to the base class so that it stays reachable through InnerException.
        /// </summary>
        public ExceptioinReplacementTs(string pErrorMsg, System.Exception pInnerException) : base(pErrorMsg, pInnerException)
        {
        }
	}
}
