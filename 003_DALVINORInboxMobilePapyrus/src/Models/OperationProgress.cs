/*
 * Immutable progress snapshot for one task out of several, folding that task's percentage into an
 * overall percentage.
 */
using System;

namespace DALVINOR.Inbox.Mobile.Papyrus.Models
{
    public struct OperationProgress
    {
        public OperationProgress(int progress, int taskNumber, int totalTasks)
        {
            this.Progress = progress;
            this.TaskNumber = taskNumber;
            this.TotalTasks = totalTasks;
        }

        public int Progress { get;}

        public int TaskNumber { get;} 

        public int TotalTasks { get; }

        /// <summary>
        /// TaskNumber counts from zero. With 2 tasks, 50 percent into task 0 gives (50+0)/2 = 25,
        /// and 50 percent into task 1 gives (50+100)/2 = 75. A TotalTasks of zero throws
        /// DivideByZeroException.
        /// </summary>
        public readonly int CalculatedProgress => (Progress + (100 * TaskNumber)) / TotalTasks;
    }

}
