/*
 * Holds one synonym expansion: a name, a value and a list of words that add no exact repeat. The
 * thesaurus loader fills it from every child of an expansion element, the first child included. It
 * counts as valid only when that list is non-empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Talnevan.Search.Thesaurus.Generation.Dom
{
    [Serializable]
    public class SynonymTs
    {
        #region Variables

        private string mSynonymName = string.Empty;
		private string mSynonymValue = string.Empty;
        private List<string> mSub = null;

        #endregion

        #region Constructor

        /// <summary>
        /// Leaves the list null, so Synonyms must be assigned before adding, deleting or
        /// validating.
        /// </summary>
        internal SynonymTs()
        { 
        }

        internal SynonymTs(string pSynonymName, string pSynonymValue)
        {
            mSynonymName = pSynonymName;
            mSynonymValue = pSynonymValue;
            mSub = new List<string>();
            
        }
        #endregion

        #region Properties

        public string SynonymName
        {
            get { return mSynonymName; }
            set { mSynonymName = value; }
        }

        public string SynonymValue
        {
            get { return mSynonymValue; }
            set { mSynonymValue = value; }
        }

        public List<string> Synonyms
        {
            get { return mSub; }
            set { mSub = value; }
        }
        #endregion
        
        #region Add/Delete Synonyms

        public void AddSynonyms(string pSynonym)
        {
            // Case-sensitive ordinal check. A repeated word throws ExceptioinSynonymTs rather than
            // being skipped.
            if (!mSub.Contains(pSynonym))
            {
                mSub.Add(pSynonym);
            }
            else
            {
                throw new Dom.Exception.ExceptioinSynonymTs("The synonym exist");
            }
        }

        public void DeleteSynonyms(string pSynonym)
        {
            if (mSub.Contains(pSynonym))
            {
                mSub.Remove(pSynonym);
            }
            else
            {
                throw new Dom.Exception.ExceptioinSynonymTs("The synonym not exist");
            }
        }

        #endregion

        #region Validate Synonym

        public bool IsSynonymValid()
        {
            bool lValid = true;
            // A new synonym from CreateNewSynonym starts with an empty list, so it is invalid
            // until one word is added.
            if (mSub.Count == 0)
            {
                lValid = false;
            }
            return lValid;
        }
        #endregion
    }
}
