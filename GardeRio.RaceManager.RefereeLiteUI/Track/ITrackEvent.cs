/*
 * Callback contract for track timing: per-track lap data, time left, start and stop, and the light
 * state.
 */
namespace GardeRio.RaceManager.RefereeLiteUI.Track
{
    public interface ITrackEvent
    {
        void SetLapData(int track, int lap, ushort lastTime, ushort raceTime);
        void TimeLeftComp(ushort raceTime);
        void StartedComp();
        void StopedComp();

        /// <summary>
        /// Светофор, состояние
        /// </summary>
        void GreenLightComp(ushort light); //LightState
    }

    public enum LightState
    {
        /// <summary>
        /// Default numbering gives Red 0, None 1 and Green 2.
        /// </summary>
        Red,
        None,
        Green,
    }
}
