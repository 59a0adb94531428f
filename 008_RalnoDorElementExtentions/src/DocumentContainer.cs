using Autodesk.Revit.DB;
using RalnoDor.ElementUtils;

namespace RalnoDor.ElementExtentions
{
    /// <summary>
    /// Holds the document that the classes given it work in.
    /// </summary>
    public class DocumentContainer
    {
        public DocumentContainer(Document doc)
        {
            Doc = doc;
        }

        public Document Doc { get; }

        #region Sub-transactions

        private SubTransaction _subTransaction;

        /// <summary>
        /// Starts a sub-transaction in the document; CommitSubTransaction ends it.
        /// </summary>
        public void StartSubTransaction()
        {
            _subTransaction = new SubTransaction(Doc);
            _subTransaction.Start();
        }

        /// <summary>
        /// Ends the sub-transaction StartSubTransaction started: with rollBack its changes are undone, else kept; with
        /// regenerate the document is regenerated after.
        /// </summary>
        public void CommitSubTransaction(bool rollBack, bool regenerate = true)
        {
            if (rollBack)
            {
                _subTransaction.RollBack();
            }
            else
            {
                _subTransaction.Commit();
            }
            _subTransaction.Dispose();
            _subTransaction = null;
            if (regenerate)
            {
                RegenerateDocument();
            }
        }

        #endregion

        public void RegenerateDocument()
        {
            Doc.RegenerateDocument();
        }
    }
}
