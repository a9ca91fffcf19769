using System;
using System.Diagnostics;
using Jigfdt.Fdt100;

namespace ZALVAREN.EddDtmSuite.Runtime
{
  /// <summary>
  /// ProgressManager.
  /// </summary>
  public class ProgressManager
  {
    private ProgressInfo lastProgress;
    private long nextTime;
    private IDtmEvents container;
    private string systemTag;

    /// <summary>
    /// Initializes a new instance of the <see cref="ProgressManager"/> class.
    /// </summary>
    /// <param name="container">The container.</param>
    /// <param name="systemTag">The system tag.</param>
    public ProgressManager(IFdtContainer container, string systemTag)
    {
      // Zero means the next unchanged, visible update is sent at once.
      nextTime = 0;
      lastProgress = new ProgressInfo();
      // If the container does not implement IDtmEvents this is null; OnProgress then throws inside
      // the try and each update is only logged.
      this.container = container as IDtmEvents;
      this.systemTag = systemTag;
    }

    /// <summary>
    /// This method will be called if FDT device type manager returns a new progress information.
    /// </summary>
    /// <param name="progress">progress for show</param>
    public void NewProgress(ProgressInfo progress, bool sendFdtOnProgress)
    {
      // Any change in percent, message, visibility or additional information counts as new and is
      // sent at once, without throttling.
      if (progress.Percent != lastProgress.Percent
          || progress.Message != lastProgress.Message
          || progress.Show != lastProgress.Show
          || progress.AdditionalInformation != lastProgress.AdditionalInformation)
      {
        if (sendFdtOnProgress)
        {
          try
          {
            // Percent is cast to short, so a value outside the short range wraps around instead of
            // being clamped.
            container.OnProgress(systemTag, progress.Message, (short)progress.Percent, progress.Show);
          }
          catch (Exception ex)
          {
            Debug.WriteLine("container.OnProgress Error: " + ex.Message, "ProgressManager");
          }
        }

        // Starts a one-second quiet period after each update that is sent.
        nextTime = DateTime.Now.AddSeconds(1).Ticks;

        // Once hidden, the state resets to a default ProgressInfo with no timer, so the next
        // visible update counts as a change and is sent at once.
        if (!progress.Show)
        {
          lastProgress = new ProgressInfo();
          nextTime = 0;
        }
        else
        {
          lastProgress = progress;
        }
      }
      else
      {
        // An unchanged progress is resent only while it is shown and after the quiet period ends,
        // which keeps the display alive during long steps.
        if ((nextTime < DateTime.Now.Ticks) && progress.Show)
        {
          if (sendFdtOnProgress)
          {
            try
            {
              container.OnProgress(systemTag, progress.Message, (short)progress.Percent, progress.Show);
            }
            catch (Exception ex)
            {
              Debug.WriteLine("container.OnProgress Error: " + ex.Message, "ProgressManager");
            }
          }

          nextTime = DateTime.Now.AddSeconds(1).Ticks;
        }
      }
    }

    /// <summary>
    /// Gets the service callback XML.
    /// </summary>
    public string GetServiceCallbackXml()
    {
      // Serializes only the last visible progress; after a hide this is the default ProgressInfo.
      return lastProgress.Serialize();
    }
  }
}
