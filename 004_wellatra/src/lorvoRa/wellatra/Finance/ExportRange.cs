/*
 * Holds the bounds of one export period: a store and cash desk pair, a time window in Min/Max,
 * posting and balance id ranges, a status with its own window in StatusMin/StatusMax, an archive
 * name and an employee. The constructor gives each field a neutral start value.
 * ClassifyPeriodRelation compares any other period against the StatusMin/StatusMax window and
 * picks one PeriodRelation member through an ordered chain of checks.
 */
using System;

namespace lorvoRa.wellatra.Finance
{
    public class ExportRange
    {
        public ExportStatus StatusId;
        public int StoreId;
        public int CashDeskId;
        public DateTime Min;
        public DateTime Max;
        public UInt64 MinPostingId;
        public UInt64 MaxPostingId;
        public UInt64 MinBalanceId;
        public UInt64 MaxBalanceId;
        public DateTime StatusMin;
        public DateTime StatusMax;
        public DateTime TimeStamp;
        public String Archive;
        public int EmployeeId;
        public String EmployeeName;

        /// <summary>
        /// StoreId and CashDeskId start at -1 and the employee id at 0. Each DateTime starts at
        /// DateTime.MinValue, so callers must set StatusMin and StatusMax before classifying
        /// periods.
        /// </summary>
        public ExportRange()
        {
            this.StatusId = ExportStatus.Undefined;
            this.StoreId = -1;
            this.CashDeskId = -1;
            this.Min = new DateTime();
            this.Max = new DateTime();
            this.MinPostingId = 0;
            this.MaxPostingId = 0;
            this.MinBalanceId = 0;
            this.MaxBalanceId = 0;
            this.TimeStamp = new DateTime();
            this.Archive = String.Empty;
            this.StatusMin = new DateTime();
            this.StatusMax = new DateTime();
            this.EmployeeId = 0;
            this.EmployeeName = String.Empty;
        }

        public enum ExportStatus
        {
            Undefined,
            OK,//period was successfully exported and transmitted. There is no need to re-export the contained data.
            Test,//period was tested..no need to re-export at any time (proved OK!)
            Error,//the export of this period failed
            Sync,//period is part of an export for synchronization purpose
        }
        public enum PeriodRelation
        {
            Undefined,//start time > end time
            ExactAfter,
            After,
            StartTouching,
            StartInside,
            InsideStartTouching,
            EnclosingStartTouching,
            Enclosing,
            EnclosingEndTouching,
            ExactMatch,
            Inside,
            InsideEndTouching,
            EndInside,
            EndTouching,
            ExactBefore,
            Before,
            Containing,
        }

        /// <summary>
        /// Checks run top to bottom and the first match wins, so their order decides overlapping
        /// cases. For example, if StatusMin equals StatusMax and the passed start equals them too,
        /// StartTouching is returned before ExactMatch is tested.
        /// </summary>
        public PeriodRelation ClassifyPeriodRelation(DateTime InQuestionStart, DateTime InQuestionEnd)//relation of the passed period to StatusMin/Max
        {
            if(this.StatusMax<this.StatusMin || InQuestionEnd<InQuestionStart) { return PeriodRelation.Undefined; }
            // TimeSpan.Days truncates, so any gap from one full day up to just under two counts.
            // With StatusMax at 10:00 on one day, a start at 10:00 the next day or at 20:00 the
            // next day gives ExactAfter, while a start two days later falls through to After.
            if(InQuestionStart>StatusMax) { if (InQuestionStart.Subtract(StatusMax).Days == 1) { return PeriodRelation.ExactAfter; } }
            if (InQuestionStart > StatusMax) { return PeriodRelation.After; }
            // Touching means equal down to the tick; a start one tick later than StatusMax is
            // already After.
            if (InQuestionStart == StatusMax) { return PeriodRelation.StartTouching; }
            if (InQuestionStart < StatusMax && InQuestionStart > StatusMin && InQuestionEnd > StatusMax) { return PeriodRelation.StartInside; }
            if (InQuestionStart == StatusMin && InQuestionEnd < StatusMax) { return PeriodRelation.InsideStartTouching; }
            if (InQuestionStart == StatusMin && InQuestionEnd > StatusMax) { return PeriodRelation.EnclosingStartTouching; }
            if (InQuestionStart < StatusMin && InQuestionEnd > StatusMax) { return PeriodRelation.Enclosing; }
            if (InQuestionStart < StatusMin && InQuestionEnd == StatusMax) { return PeriodRelation.EnclosingEndTouching; }
            if (InQuestionStart == StatusMin && InQuestionEnd == StatusMax) { return PeriodRelation.ExactMatch; }
            if (InQuestionStart > StatusMin && InQuestionEnd < StatusMax) { return PeriodRelation.Inside; }
            if (InQuestionStart > StatusMin && InQuestionEnd == StatusMax) { return PeriodRelation.InsideEndTouching; }
            if (InQuestionStart < StatusMin && InQuestionEnd > StatusMin && InQuestionEnd < StatusMax) { return PeriodRelation.EndInside; }
            if (InQuestionEnd == StatusMin) { return PeriodRelation.EndTouching; }
            // This mirrors the ExactAfter rule: the whole days between the passed end and
            // StatusMin, truncated, must equal 1.
            if (InQuestionEnd < StatusMin) { if (StatusMin.Subtract(InQuestionEnd).Days == 1) { return PeriodRelation.ExactBefore; } }
            if (InQuestionEnd < StatusMin) { return PeriodRelation.Before; }
            if (InQuestionStart < StatusMin && InQuestionEnd > StatusMax) { return PeriodRelation.Containing; }
            return PeriodRelation.Undefined;
        }
    }
}
