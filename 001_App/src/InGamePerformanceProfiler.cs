#if UNITY_EDITOR || ENABLE_DEBUG
using System;
using TMPro;
using System.Threading;
using UnityEngine;
using System.Linq;
using System.Diagnostics;

public class InGamePerformanceProfiler : MonoBehaviour
{
    [SerializeField]
    float m_updateInterval = 1f;

    [SerializeField]
    TMP_Text m_cpuCounterText;

    int m_nProcessorCount = 1;

    float m_fCpuUsage;

    Thread m_cpuThread;

    void RefreshCPUCounterText()
    {
        m_cpuCounterText.text = string.Format(
            "{0}%_CPU_({1}_Cores)",
            m_fCpuUsage.ToString("F1"),
            m_nProcessorCount
        );
    }

    void Start()
    {
        Application.runInBackground = true;
        m_nProcessorCount = SystemInfo.processorCount / 2;

        RefreshCPUCounterText();

        m_cpuThread = new Thread(UpdateCPUUsage)
        {
            IsBackground = true,
            Priority = System.Threading.ThreadPriority.BelowNormal
        };
        m_cpuThread.Start();
    }

    void OnDestroy()
    {
        if (null != m_cpuThread)
        {
            m_cpuThread.Abort();
            m_cpuThread = null;
        }
    }

    void Update()
    {
        if (m_fCpuUsage < 0f || m_fCpuUsage > 100f)
            return;

        RefreshCPUCounterText();
    }

    private static TimeSpan GetProcessorTime(Process process)
    {
        try
        {
            return process.TotalProcessorTime;
        }
        catch (Exception)
        {
            return TimeSpan.Zero;
        }
    }

    void UpdateCPUUsage()
    {
        TimeSpan curCpuTime = new TimeSpan(0);
        while (true)
        {
            TimeSpan newCpuTime = new TimeSpan(0);
            newCpuTime = Process.GetProcesses().Aggregate(newCpuTime, (current, process) => current + GetProcessorTime(process));
            TimeSpan deltaTime = newCpuTime - curCpuTime;
            curCpuTime = newCpuTime;
            m_fCpuUsage = 100f * (float)deltaTime.TotalSeconds / m_updateInterval / m_nProcessorCount;

            Thread.Sleep(Mathf.RoundToInt(m_updateInterval * 1000f));
        }
    }
}
#endif // UNITY_EDITOR || ENABLE_DEBUG
