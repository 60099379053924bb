using System;
using System.Collections.Generic;
using WELVINIA.Framework.Domain.ProgramSetting.Program;

namespace WELVINIA.App.Services
{
    /// <summary>
    /// Provides the audio sources, the volume steps and the programs of the timeline editor
    /// </summary>
    public interface ITimelineService
    {
        /// <summary>
        /// Gets the shared audio sources, grouped by their type
        /// </summary>
        Dictionary<Type, List<AudioSource>> GetAllAudioSources();

        /// <summary>
        /// Gets the volume steps (value, caption)
        /// </summary>
        Dictionary<int, string> Volumes();

        /// <summary>
        /// Gets the program of the given id
        /// </summary>
        WELVINIAProgram GetProgram(int id);
    }
}
