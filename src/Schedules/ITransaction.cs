/*
 * Declares a disposable transaction over task changes that can be committed or cancelled and
 * exposes its root transaction.
 */
namespace Infragistics.Controls.Schedules
{
    using System;

    internal interface ITransaction : IDisposable
    {
        void Cancel();

        void Commit();

        bool OnTaskChanging(ProjectTask task);

        bool IsCancelling { get; }

        ITransaction RootTransaction { get; }
    }
}
