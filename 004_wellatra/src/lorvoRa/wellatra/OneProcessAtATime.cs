using System;
using System.Threading;

namespace lorvoRa.wellatra
{
  /// <summary>
  /// Lets only one process at a time into a section: a system-wide named mutex
  /// </summary>
  public class OneProcessAtATime : IDisposable
  {
    /// <summary>
    /// The "Global\" prefix makes every process in every session open the same mutex.
    /// </summary>
    private readonly Mutex m_Mutex = new Mutex(false, @"Global\lorvoRa.OneProcessAtATime");
    private bool m_Locked;

    /// <summary>
    /// Takes the lock without waiting
    /// </summary>
    /// <returns>true if this object holds the lock, false if another process holds it</returns>
    public bool Lock()
    {
      // Prevents a second acquisition, so one Release always frees the mutex.
      if (m_Locked)
        return true;
      try
      {
        m_Locked = m_Mutex.WaitOne(0);
      }
      catch (AbandonedMutexException)
      {
        // the process that held it ended without releasing it: the lock is ours now
        m_Locked = true;
      }
      return m_Locked;
    }

    /// <summary>
    /// Gives the lock back, if this object holds it
    /// </summary>
    public void Release()
    {
      if (!m_Locked)
        return;
      m_Locked = false;
      // Must run on the thread that called Lock; ReleaseMutex throws on any other thread.
      m_Mutex.ReleaseMutex();
    }

    public void Dispose()
    {
      Release();
      m_Mutex.Dispose();
    }
  }
}
