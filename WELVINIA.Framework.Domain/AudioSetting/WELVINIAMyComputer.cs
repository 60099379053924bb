/*
 * Roots the tree at a computer node whose localized name comes from resources and whose Path is
 * empty. BuildFolder is replaced, so its children are the disks returned by FolderFactory rather
 * than the result of a directory scan.
 */
using WELVINIA.Framework.Resources.Properties;
using System.Collections.Generic;

namespace WELVINIA.Framework.Domain.AudioSetting
{
    public class WELVINIAMyComputer : WELVINIAFolder
    {
        public override string Name
        {
            get { return Resources.Properties.Resources.MyComputer; }
        }

        public override string Path
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Because Path is empty, the inherited HasChildrenListChange reports false and never asks
        /// for a rebuild; Children and RefreshChildren still run this method.
        /// </summary>
        protected override void BuildFolder()
        {
            children.Clear();
            IList<WELVINIADisk> diskesm = FolderFactory.GetAllExternalDiskes();
            foreach (var disk in diskesm)
            {
                children.Add(disk);
            }
        }
    }
}
