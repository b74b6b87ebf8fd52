/*
 * Contract to start, advance, stop and schedule an alarm job, with a read-only active flag.
 */
namespace ElneRen.Services
{
    public interface IAlarmServices
    {
        void Start();
        void Next();
        void Stop();
        bool IsActive { get; }
        void ScheduleJob();
    }
}
