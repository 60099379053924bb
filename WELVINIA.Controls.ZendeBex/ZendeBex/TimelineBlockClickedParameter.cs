/*
 * Carries what a block click reports: an Operator value, a collection of time blocks and the
 * current block, which is typed as object; the constructor stores all three references as given.
 */
using System.Collections.Generic;
using WELVINIA.Infrastructure.Enums;
using WELVINIA.Framework.Domain.ProgramSetting.Program;

namespace WELVINIA.Controls.ZendeBex
{
    public class TimelineBlockClickedParameter
    {
        public Operator Operator { get; set; }

        public ICollection<TimeBlockModel> Blocks { get; set; }

        public object CurrentBlock { get; set; }

        public TimelineBlockClickedParameter(Operator op, ICollection<TimeBlockModel> blocks, object currentBlock)
        {
            this.Operator = op;
            this.Blocks = blocks;
            this.CurrentBlock = currentBlock;
        }
    }
}
