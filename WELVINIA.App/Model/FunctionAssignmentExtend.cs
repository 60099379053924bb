/*
 * Backs a view model for editing one FunctionAssignment, where the user picks a function kind,
 * then a source kind, then a concrete target, and each choice cascades into the next. Setting
 * SelectItemAssignmentFunction rebuilds Sources for the device and picks a SelectItemSource. That
 * source builds Targets from the timeline service's audio catalogue or the generated program list,
 * then reselects Target. Assigning Target writes the chosen source into FunctionAssignment.Target
 * and refreshes its TargetName and TargetDuration from ListAudioSetting or ProgramSetting.
 * FunctionAssignment must be set before any of these properties is used, and selections are
 * KeyValuePair<Type, string> entries boxed as object.
 */
using System;
using System.Collections.Generic;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.App.Services;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Framework.Domain.AudioSetting;
using WELVINIA.Infrastructure.Utilities;
using WELVINIA.Framework.Resources;
using Properties = WELVINIA.Framework.Resources.Properties;
using WELVINIA.Infrastructure.MVVM;
using System.Linq;

namespace WELVINIA.App.Model
{
    /// <summary>
    /// Every setter except AssignmentFunctions stores its value through SetProperty before running
    /// its cascade.
    /// </summary>
    public class FunctionAssignmentExtend : BindableBase
    {
        /// <summary>
        /// Used only to load the audio source catalogue once, in AudioSourceDictionary.
        /// </summary>
        private ITimelineService service;
        /// <summary>
        /// The device model decides which source kinds GenerateSources offers.
        /// </summary>
        private Device device;
        public FunctionAssignmentExtend(Device device)
        {
            this.service = TimelineServiceFactory.DefaultTimelineService();
            this.device = device;
        }
        private FunctionAssignment functionAssignment;
        /// <summary>
        /// The edited model; Target, GenerateSources and the Load methods write its Target,
        /// TargetName and TargetDuration.
        /// </summary>
        public FunctionAssignment FunctionAssignment
        {
            set
            {
                this.SetProperty(ref functionAssignment, value);
            }
            get
            {
                return functionAssignment;
            }
        }

        private object selectItemSource;
        /// <summary>
        /// Selected source kind, an entry of Sources; setting it rebuilds Targets with every source
        /// of that kind and marks which ones have content.
        /// </summary>
        public object SelectItemSource
        {

            set
            {
                this.SetProperty(ref selectItemSource, value);
                // A null value, as set by GenerateSources for a function with no target, only
                // stores the value and leaves Targets and Target as they are.
                if (SelectItemSource != null)
                {
                    var items = new object();
                    var keyPair = (KeyValuePair<Type, string>)SelectItemSource;
                    // Audio kinds that derive directly from AudioSource are looked up by their own
                    // type in the cached catalogue; the program kind uses the generated program
                    // list instead.
                    if (keyPair.Key.BaseType == typeof(AudioSource))
                    {
                        items = AudioSourceDictionary[((KeyValuePair<Type, string>)(SelectItemSource)).Key].ConvertAll(p => (object)p);
                    }
                    else if (((KeyValuePair<Type, string>)(SelectItemSource)).Key == typeof(WELVINIAProgram))
                    {
                        items = WELVINIAProgramSettingBuilder.GenerateProgramsWithSetting().ConvertAll(p => (object)p);
                    }
                    if (items !=null && ((List<object>)items).Count>0)
                    {
                        // Targets is assigned while still empty, so its setter skips reselection;
                        // items are then added to the list in place, and reselection happens after
                        // the loop.
                        Targets = new List<TargetFunctionAssignment>();
                        foreach (var item in ((List<object>)items))
                        {
                            var target = new TargetFunctionAssignment();
                            target.TargetSource = item;
                            // A target has content only when the audio setting holds an entry with
                            // the same IDInNo and a positive duration; a missing entry makes the
                            // lifted comparison null > 0, which is false. Origin sources are not
                            // evaluated.
                            if (ListAudioSetting != null)
                            {
                                if (item is MessageAudioSource)
                                {
                                    target.IsHasTargetSource = ListAudioSetting.SDMessages.FirstOrDefault(p => p.IDInNo == ((MessageAudioSource)item).Id)?.Duration > 0;
                                }
                                else if (item is ListAudioSource)
                                {
                                    target.IsHasTargetSource = ListAudioSetting.PlayLists.FirstOrDefault(p => p.IDInNo == ((ListAudioSource)item).Id)?.Duration > 0;
                                }
                                else if (item is SimpleSDAudioSource)
                                {
                                    // Simple SD sources are checked against SDMessages, the same
                                    // list used for message sources.
                                    target.IsHasTargetSource = ListAudioSetting.SDMessages.FirstOrDefault(p => p.IDInNo == ((SimpleSDAudioSource)item).Id)?.Duration > 0;
                                }
                            }
                            if (ProgramSetting != null)
                            {
                                // A program has content when any of its settings holds at least
                                // one timeline.
                                if (item is WELVINIAProgram)
                                    target.IsHasTargetSource = programSetting.Programs.FirstOrDefault(p => p.ID == ((WELVINIAProgram)(item)).ID).Settings.Any(p=>p.Timelines.Count>0);
                            }
                            Targets.Add(target);
                        }
                    }
                    // Keeps the user's choice across rebuilds. If the source kind changed, the
                    // first target is taken; otherwise the target with the same Id (ID for
                    // programs) is found again. Matching by id is needed because Target may be a
                    // fresh wrapper from its getter rather than an element of Targets. An id
                    // missing from the new list makes FirstOrDefault return null, which clears
                    // Target.
                    if (this.Targets != null && this.Targets.Count > 0)
                    {
                        if (this.Target != null)
                        {
                            // Example: the previous target held a MessageAudioSource and the new
                            // list holds ListAudioSource items, so the first list source becomes
                            // Target.
                            if (this.Target.TargetSource.GetType() != this.Targets[0].TargetSource.GetType())
                                this.Target = this.Targets[0];
                            else if (this.Target.TargetSource.GetType() == this.Targets[0].TargetSource.GetType())
                            {
                                if (this.Target.TargetSource is WELVINIAProgram)

                                    this.Target = this.Targets.FirstOrDefault(p => ((WELVINIAProgram)(p.TargetSource)).ID == ((WELVINIAProgram)(this.Target.TargetSource)).ID);

                                else if (this.Target.TargetSource is AudioSource)
                                    this.Target = this.Targets.FirstOrDefault(p => ((AudioSource)(p.TargetSource)).Id == ((AudioSource)(this.Target.TargetSource)).Id);
                            }
                        }
                        else
                            this.Target = this.Targets[0];

                    }
                }
            }
            get
            {
                return selectItemSource;
            }
        }
        private object selectItemAssignmentFunction;
        /// <summary>
        /// Selected function kind, taken from AssignmentFunctions; a key whose type name contains
        /// System.String clears the target, while AudioSource and WELVINIAProgram keys offer those
        /// source kinds.
        /// </summary>
        public object SelectItemAssignmentFunction
        {

            set
            {
                this.SetProperty(ref selectItemAssignmentFunction, value);
                // GenerateSources runs first so that Sources matches the new kind before a source
                // is picked from it.
                GenerateSources();
                this.OnPropertyChanged("Sources");
                // Switching between audio and program functions takes the first source offered.
                // Otherwise the chosen entry is the one whose key equals the exact runtime type of
                // the current target's source, so an existing message target keeps the message
                // kind.
                if (Target != null)
                {
                    var p = (KeyValuePair<Type, string>)value;
                    if (p.Key == typeof(WELVINIAProgram) && Target.TargetSource.GetType() != typeof(WELVINIAProgram))
                    {
                        // foreach with break takes the first enumerated entry and does nothing
                        // when Sources is empty.
                        foreach (var x in this.Sources)
                        {
                            SelectItemSource = x;
                            break;
                        }

                    }
                    else if (p.Key == typeof(AudioSource) && Target.TargetSource.GetType() == typeof(WELVINIAProgram))
                    {
                        foreach (var x in this.Sources)
                        {
                            SelectItemSource = x;
                            break;
                        }
                    }
                    else
                    {
                        foreach (var x in this.Sources)
                        {
                            var source = x;
                            // When the target's type is not offered for this device, no entry
                            // matches and SelectItemSource keeps its previous value.
                            if (FunctionAssignment != null && Target.TargetSource != null)
                                if (source.Key == Target.TargetSource.GetType())
                                {
                                    SelectItemSource = x;
                                    break;
                                }
                        }
                    }
                }
                else
                {
                    // With no target, the first source offered is selected; in the no-target case
                    // Sources is empty, so nothing is selected.
                    foreach (var x in this.Sources)
                    {
                        SelectItemSource = x;
                        break;
                    }
                }
            }
            get
            {
                return selectItemAssignmentFunction;
            }
        }
        /// <summary>
        /// Function kinds offered to the view; nothing in this class assigns it.
        /// </summary>
        public Dictionary<Type, string> AssignmentFunctions
        {
            get;
            set;
        }
        private Dictionary<Type, string> sources;
        /// <summary>
        /// Source kinds for the selected function, keyed by type with a display name from
        /// resources; SelectItemSource holds one of its entries.
        /// </summary>
        public Dictionary<Type, string> Sources
        {
            set
            {
                this.SetProperty(ref sources, value);
            }
            get
            {
                return sources;
            }
        }

        private List<TargetFunctionAssignment> targets;

        /// <summary>
        /// One TargetFunctionAssignment per source of the selected kind.
        /// </summary>
        public List<TargetFunctionAssignment> Targets
        {
            get
            {
                return this.targets;
            }

            set
            {
                this.SetProperty(ref this.targets, value);
                // Reselects as SelectItemSource does. The type test compares the wrapper objects,
                // so wrappers of one class fall through to matching by Id or ID, and an id missing
                // from the new list clears Target.
                if (this.targets.Count > 0)
                {
                    if (this.Target != null)
                    {
                        if (this.Target.GetType() != this.targets[0].GetType())
                            this.Target = this.targets[0];
                        else if (this.Target.GetType() == this.targets[0].GetType())
                        {
                            if (this.Target.TargetSource is WELVINIAProgram)

                                this.Target = this.targets.FirstOrDefault(p => ((WELVINIAProgram)(p.TargetSource)).ID == ((WELVINIAProgram)(this.Target.TargetSource)).ID);
                            else
                                this.Target = this.targets.FirstOrDefault(p => ((AudioSource)(p.TargetSource)).Id == ((AudioSource)(this.Target.TargetSource)).Id);
                        }
                    }
                    else
                        this.Target = this.targets[0];
                }
            }
        }


        private TargetFunctionAssignment target;
        /// <summary>
        /// Currently chosen target, mirrored into FunctionAssignment.Target.
        /// </summary>
        public TargetFunctionAssignment Target
        {
            get
            {
                // With nothing chosen yet, an existing FunctionAssignment.Target is wrapped in a
                // new TargetFunctionAssignment so that a loaded assignment shows its target. The
                // wrapper is cached and is not one of Targets. FunctionAssignment must already be
                // set when this is read.
                if (target == null && FunctionAssignment.Target != null)
                {
                    target = new TargetFunctionAssignment();
                    target.TargetSource = FunctionAssignment.Target;
                }
                return target;
            }
            set
            {

                // FunctionAssignment is written before the field so that the Load methods below,
                // which read FunctionAssignment.Target, see the new source.
                FunctionAssignment.Target = value != null ? value.TargetSource : null;
                this.SetProperty(ref target, value);
                // Refreshes name and duration from the setting that matches the target's kind; a
                // null target leaves them unchanged here.
                if (target != null)
                    if (target.TargetSource is WELVINIAProgram)
                    {
                        LoadProgramSetting(this.ProgramSetting);
                    }
                    else
                        LoadAudioSetting(this.ListAudioSetting);
            }
        }

        private Dictionary<Type, List<AudioSource>> audioSourceDictionary;
        /// <summary>
        /// Audio source catalogue keyed by concrete source type. It is fetched from the service on
        /// first use and then kept for the life of this object, so later changes in the service are
        /// not seen.
        /// </summary>
        private Dictionary<Type, List<AudioSource>> AudioSourceDictionary
        {
            get
            {
                if (audioSourceDictionary == null)
                {
                    audioSourceDictionary = this.service.GetAllAudioSources();
                }
                return audioSourceDictionary;
            }
        }

        /// <summary>
        /// Rebuilds Sources for the selected function kind; a kind matching none of the three cases
        /// leaves Sources unchanged.
        /// </summary>
        private void GenerateSources()
        {
            var keyPair = (KeyValuePair<Type, string>)SelectItemAssignmentFunction;
            // A function with no target clears the sources, the selection, the target list and the
            // target, and blanks the displayed name and duration. Setting Target to null also
            // clears FunctionAssignment.Target, so the Target getter then returns null.
            if (keyPair.Key.FullName.Contains("System.String"))
            {
                Sources = new Dictionary<Type, string>();
                SelectItemSource = null;
                Targets = new List<TargetFunctionAssignment>();
                Target = null;
                FunctionAssignment.TargetName = "";
                FunctionAssignment.TargetDuration = "";
            }
            else if (((KeyValuePair<Type, string>)(SelectItemAssignmentFunction)).Key == typeof(AudioSource))
            {
                // The source kinds offered depend on the device; any other device gets an empty
                // dictionary, so no source or target can be picked.
                this.Sources = new Dictionary<Type, string>();

                if (this.device is DeviceDP320)
                {
                    // Origin is added first for every listed device.
                    this.Sources.Add(typeof(OriginAudioSource), Properties.Resources.OriginalSource);
                    this.Sources.Add(typeof(MessageAudioSource), Properties.Resources.MessageSource);
                    this.Sources.Add(typeof(ListAudioSource), Properties.Resources.ListSource);
                }
                else if (this.device is DevicePT340)
                {
                    this.Sources.Add(typeof(OriginAudioSource), Properties.Resources.OriginalSource);
                    this.Sources.Add(typeof(MessageAudioSource), Properties.Resources.MessageSource);
                    this.Sources.Add(typeof(ListAudioSource), Properties.Resources.ListSource);
                }
                else if (this.device is DevicePT330)
                {
                    // PT330 offers simple SD sources instead of message and list sources.
                    this.Sources.Add(typeof(OriginAudioSource), Properties.Resources.OriginalSource);
                    this.Sources.Add(typeof(SimpleSDAudioSource), Properties.Resources.SimpleSD);
                }

            }
            else if (((KeyValuePair<Type, string>)(SelectItemAssignmentFunction)).Key == typeof(WELVINIAProgram))
            {
                // Program functions offer a single source kind.
                this.Sources = new Dictionary<Type, string>();
                this.Sources.Add(typeof(WELVINIAProgram), Properties.Resources.Program);
            }
        }

        /// <summary>
        /// Returns the target whose source has the given Id, or null when Targets is null, nothing
        /// matches, or the type is none of the five handled. Each entry is cast to the requested
        /// type, so every entry of Targets must hold a source of that type. Programs compare ID
        /// instead of Id.
        /// </summary>
        public object FindId(Type type, int Id)
        {
            if (Targets != null)
            {
                if (type == typeof(SimpleSDAudioSource))
                {
                    return this.Targets.FirstOrDefault(p => ((SimpleSDAudioSource)(p.TargetSource)).Id == Id);
                }
                else if (type == typeof(OriginAudioSource))
                {
                    return this.Targets.FirstOrDefault(p => ((OriginAudioSource)(p.TargetSource)).Id == Id);
                }
                else if (type == typeof(MessageAudioSource))
                {
                    return this.Targets.FirstOrDefault(p => ((MessageAudioSource)(p.TargetSource)).Id == Id);
                }
                else if (type == typeof(ListAudioSource))
                {
                    return this.Targets.FirstOrDefault(p => ((ListAudioSource)(p.TargetSource)).Id == Id);
                }
                else if (type == typeof(WELVINIAProgram))
                {
                    return this.Targets.FirstOrDefault(p => ((WELVINIAProgram)(p.TargetSource)).ID == Id);
                }
                return null;
            }
            return null;
        }
        private WELVINIAAudioSetting listAudioSetting;
        /// <summary>
        /// Audio setting whose message and play list entries give names, durations and content
        /// flags for audio targets.
        /// </summary>
        public WELVINIAAudioSetting ListAudioSetting
        {
            set
            {
                this.SetProperty(ref listAudioSetting, value);
                // Refreshes the displayed name and duration first, then the content flag of every
                // target, using the same rules as when Targets is built.
                LoadAudioSetting(this.ListAudioSetting);
                if (this.Targets != null && this.Targets.Count > 0)
                {
                    foreach (var item in this.Targets)
                    {
                        if (this.ListAudioSetting != null){
                            if (item.TargetSource is MessageAudioSource)
                            {
                                item.IsHasTargetSource = ListAudioSetting.SDMessages.FirstOrDefault(p => p.IDInNo == ((MessageAudioSource)item.TargetSource).Id)?.Duration > 0;
                            }
                            else if (item.TargetSource is ListAudioSource)
                            {
                                item.IsHasTargetSource = ListAudioSetting.PlayLists.FirstOrDefault(p => p.IDInNo == ((ListAudioSource)item.TargetSource).Id)?.Duration > 0;
                            }
                            else if (item.TargetSource is SimpleSDAudioSource)
                            {
                                item.IsHasTargetSource = ListAudioSetting.SDMessages.FirstOrDefault(p => p.IDInNo == ((SimpleSDAudioSource)item.TargetSource).Id)?.Duration > 0;
                            }
                        }
                    }
                }
            }
            get
            {
                return this.listAudioSetting;
            }
        }

        /// <summary>
        /// Fills TargetName and TargetDuration for the selected source kind. The parameter is only
        /// tested for null; the lookups read the ListAudioSetting property. Entries are matched by
        /// IDInNo against the Id of FunctionAssignment.Target, and durations are cast to int before
        /// DurationToString.Convert formats them.
        /// </summary>
        private void LoadAudioSetting(WELVINIAAudioSetting listAudioSetting)
        {

            if (listAudioSetting != null)
            {
                if (SelectItemSource != null && ((KeyValuePair<Type, string>)(SelectItemSource)).Key == typeof(MessageAudioSource))
                {

                    // The message and list branches require an entry whose IDInNo equals the
                    // target's Id.
                    FunctionAssignment.TargetName = this.ListAudioSetting.SDMessages.FirstOrDefault(p => p.IDInNo == ((MessageAudioSource)(FunctionAssignment.Target)).Id).Name;
                    FunctionAssignment.TargetDuration = DurationToString.Convert((int)this.ListAudioSetting.SDMessages.FirstOrDefault(p => p.IDInNo == ((MessageAudioSource)(FunctionAssignment.Target)).Id).Duration);
                    if (Target != null && Target.TargetSource is MessageAudioSource && Target.TargetSource != null)
                    {
                        Target.IsHasTargetSource = this.ListAudioSetting.SDMessages.FirstOrDefault(p => p.IDInNo == ((MessageAudioSource)(Target.TargetSource)).Id).Duration > 0;
                    }
                }
                else if (SelectItemSource != null && ((KeyValuePair<Type, string>)(SelectItemSource)).Key == typeof(ListAudioSource))
                {
                    FunctionAssignment.TargetName = this.ListAudioSetting.PlayLists.FirstOrDefault(p => p.IDInNo == ((ListAudioSource)(FunctionAssignment.Target)).Id).Name;
                    FunctionAssignment.TargetDuration = DurationToString.Convert((int)this.ListAudioSetting.PlayLists.FirstOrDefault(p => p.IDInNo == ((ListAudioSource)(FunctionAssignment.Target)).Id).Duration);
                    if (Target != null && Target.TargetSource is ListAudioSource && Target.TargetSource != null)
                    {
                        Target.IsHasTargetSource = this.ListAudioSetting.PlayLists.FirstOrDefault(p => p.IDInNo == ((ListAudioSource)(Target.TargetSource)).Id).Duration > 0;
                    }
                }
                else if (SelectItemSource != null && ((KeyValuePair<Type, string>)(SelectItemSource)).Key == typeof(OriginAudioSource))
                {
                    // Origin sources carry their own name and duration, so no setting lookup is
                    // needed.
                    FunctionAssignment.TargetName = ((OriginAudioSource)(Target.TargetSource)).Name;
                    FunctionAssignment.TargetDuration = DurationToString.Convert((int)((OriginAudioSource)(Target.TargetSource)).Duration);
                }
                else if (SelectItemSource != null && ((KeyValuePair<Type, string>)(SelectItemSource)).Key == typeof(SimpleSDAudioSource))
                {

                    // When no SD message has this Id, name and duration are blank; the lookup is
                    // repeated for each value.
                    FunctionAssignment.TargetName = this.ListAudioSetting.SDMessages.FirstOrDefault(p => p.IDInNo == ((SimpleSDAudioSource)(FunctionAssignment.Target)).Id) == null ? "" : this.ListAudioSetting.SDMessages.FirstOrDefault(p => p.IDInNo == ((SimpleSDAudioSource)(FunctionAssignment.Target)).Id).Name;
                    FunctionAssignment.TargetDuration = this.ListAudioSetting.SDMessages.FirstOrDefault(p => p.IDInNo == ((SimpleSDAudioSource)(FunctionAssignment.Target)).Id) == null ? "" : DurationToString.Convert((int)this.ListAudioSetting.SDMessages.FirstOrDefault(p => p.IDInNo == ((SimpleSDAudioSource)(FunctionAssignment.Target)).Id).Duration);
                    if (Target != null && Target.TargetSource is SimpleSDAudioSource && Target.TargetSource != null)
                    {
                        // An empty SDMessages list gives false directly; otherwise a missing entry
                        // also yields false through the lifted comparison.
                        Target.IsHasTargetSource = this.listAudioSetting.SDMessages.Count == 0 ? false : this.ListAudioSetting.SDMessages.FirstOrDefault(p => p.IDInNo == ((SimpleSDAudioSource)(Target.TargetSource)).Id)?.Duration > 0;
                    }
                }
                else if (SelectItemSource != null && ((KeyValuePair<Type, string>)(SelectItemSource)).Key != typeof(WELVINIAProgram))
                {
                    // Any other non-program kind blanks the display; a program kind is left for
                    // LoadProgramSetting.
                    FunctionAssignment.TargetName = "";
                    FunctionAssignment.TargetDuration = "";
                }
                // Tells the view that Target may have changed, since its IsHasTargetSource can be
                // updated in place above.
                this.OnPropertyChanged("Target");
            }
            else
            {
                // Without an audio setting, only an origin source can still be described; every
                // other kind, programs included, is blanked.
                if (SelectItemSource != null && ((KeyValuePair<Type, string>)(SelectItemSource)).Key == typeof(OriginAudioSource))
                {
                    FunctionAssignment.TargetName = ((OriginAudioSource)(Target.TargetSource)).Name;
                    FunctionAssignment.TargetDuration = DurationToString.Convert((int)((OriginAudioSource)(Target.TargetSource)).Duration);
                }
                else
                {
                    FunctionAssignment.TargetName = "";
                    FunctionAssignment.TargetDuration = "";
                }
            }
        }

        WELVINIAProgramSetting programSetting;
        /// <summary>
        /// Program setting whose programs give names and timeline-based content flags for program
        /// targets.
        /// </summary>
        public WELVINIAProgramSetting ProgramSetting
        {
            set
            {
                this.SetProperty(ref programSetting, value);

                // The display is refreshed before the per-target flags, as with ListAudioSetting;
                // audio targets are skipped in the loop.
                LoadProgramSetting(programSetting);
                if (this.Targets != null && this.Targets.Count > 0)
                {
                    foreach (var item in this.Targets)
                    {
                        if (programSetting != null && item.TargetSource is WELVINIAProgram)
                            item.IsHasTargetSource = programSetting.Programs.FirstOrDefault(p => p.ID == ((WELVINIAProgram)(item.TargetSource)).ID).Settings.Any(p => p.Timelines.Count > 0);
                    }
                }
            }
            get
            {
                return this.programSetting;
            }
        }


        /// <summary>
        /// Fills the display for a program target. The name comes from the program with the same ID
        /// as FunctionAssignment.Target, and that program must exist. The duration is always blank.
        /// Lookups read the programSetting field; the parameter is only tested for null.
        /// </summary>
        private void LoadProgramSetting(WELVINIAProgramSetting programSetting)
        {

            if (programSetting != null)
            {
                if (SelectItemSource != null && ((KeyValuePair<Type, string>)(SelectItemSource)).Key == typeof(WELVINIAProgram))
                {

                    FunctionAssignment.TargetName = this.programSetting.Programs.FirstOrDefault(p => p.ID == ((WELVINIAProgram)(FunctionAssignment.Target)).ID).Name;
                    FunctionAssignment.TargetDuration = "";
                    if (Target != null && Target.TargetSource is WELVINIAProgram && Target.TargetSource != null)
                    {
                        Target.IsHasTargetSource = this.programSetting.Programs.FirstOrDefault(p => p.ID == ((WELVINIAProgram)(Target.TargetSource)).ID).Settings.Any(p => p.Timelines.Count > 0);
                    }
                }
                // Raised whenever a setting is present, even when the selected kind is audio and
                // nothing changed.
                this.OnPropertyChanged("Target");

            }
            else
            {
                // A null program setting blanks name and duration whatever kind is selected, audio
                // included.
                FunctionAssignment.TargetName = "";
                FunctionAssignment.TargetDuration = "";

            }
        }
    }
}
