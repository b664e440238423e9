/*
 * Declares another exception type that derives directly from System.Exception and has only
 * constructors.
 */
using System;

namespace Talnevan.Search.Thesaurus.Generation.Dom.Exception
{
	public class ExceptioinSynonymTs : System.Exception
	{
		/// <summary>
		/// With no message given, the base class supplies its default message.
		/// </summary>
		public ExceptioinSynonymTs()
		{
		}

		public ExceptioinSynonymTs(string pErrorMsg) : base(pErrorMsg)
		{		
		}

        public ExceptioinSynonymTs(string pErrorMsg, System.Exception pInnerException) : base(pErrorMsg, pInnerException)
        {
        }
	}
}
