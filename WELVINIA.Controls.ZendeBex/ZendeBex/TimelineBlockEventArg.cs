/*
 * Event data pairing an Operator value with one TimeBlockModel; both are set once in the
 * constructor and are read-only from outside the class.
 */
using System;
using System.Windows.Controls;
using WELVINIA.Infrastructure.Enums;
using WELVINIA.Framework.Domain.ProgramSetting.Program;

namespace WELVINIA.Controls.ZendeBex
{
    public class TimelineBlockEventArg : EventArgs
    {
        public Operator Operator { get; private set; }

        public TimeBlockModel BlockData { get; private set; }

        public TimelineBlockEventArg(Operator op, TimeBlockModel block)
        {
            this.Operator = op;
            this.BlockData = block;
        }
    }
}
