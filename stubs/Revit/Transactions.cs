// Stand-in of the Revit API (Autodesk.Revit.DB transactions): a transaction and the sub-transactions inside it keep
// their status; rolling back undoes the elements added and deleted in them.
using System;

namespace Autodesk.Revit.DB
{
    public enum TransactionStatus
    {
        Uninitialized = 0,
        Started = 1,
        RolledBack = 2,
        Committed = 3
    }

    public class Transaction : IDisposable
    {
        private readonly Document _document;

        public Transaction(Document document, string name)
        {
            _document = document;
            Name = name;
        }

        public string Name { get; }

        public TransactionStatus GetStatus() => Status;

        protected TransactionStatus Status { get; set; }

        /// <summary>
        /// A transaction starts when none is open in the document.
        /// </summary>
        public virtual TransactionStatus Start()
        {
            if (_document.IsModifiable)
                throw new Exceptions.InvalidOperationException("A transaction is already open in the document.");
            return Open();
        }

        protected TransactionStatus Open()
        {
            if (Status == TransactionStatus.Started)
                throw new Exceptions.InvalidOperationException("The transaction has already started.");
            _document.OpenUndo();
            return Status = TransactionStatus.Started;
        }

        public TransactionStatus Commit()
        {
            CheckStarted();
            _document.CloseUndo();
            return Status = TransactionStatus.Committed;
        }

        public TransactionStatus RollBack()
        {
            CheckStarted();
            _document.RollBackUndo();
            return Status = TransactionStatus.RolledBack;
        }

        protected Document Document => _document;

        private void CheckStarted()
        {
            if (Status != TransactionStatus.Started)
                throw new Exceptions.InvalidOperationException("The transaction has not started.");
        }

        /// <summary>
        /// A transaction still open is rolled back.
        /// </summary>
        public void Dispose()
        {
            if (Status == TransactionStatus.Started)
                RollBack();
        }
    }

    /// <summary>
    /// Starts only inside an open transaction.
    /// </summary>
    public class SubTransaction : Transaction
    {
        public SubTransaction(Document document) : base(document, null)
        {
        }

        public override TransactionStatus Start()
        {
            if (!Document.IsModifiable)
                throw new Exceptions.InvalidOperationException("A sub-transaction starts inside an open transaction only.");
            return Open();
        }
    }
}
