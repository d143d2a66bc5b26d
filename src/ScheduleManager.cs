using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Runs callbacks after a delay in game time. The runner belongs to the scene, so a scene change
/// drops whatever is still pending.
/// </summary>
public class ScheduleManager : MonoBehaviour
{
    private class Task
    {
        public UnityAction callback;
        public float time;
        public bool repeat;
        public float interval;
    }

    private static ScheduleManager _runner;
    private readonly List<Task> tasks = new List<Task>();

    public static void Schedule(UnityAction callback, float delay, bool repeat = false, float interval = 1f)
    {
        if (callback == null)
        {
            return;
        }
        if (_runner == null)
        {
            _runner = new GameObject("[ScheduleManager]").AddComponent<ScheduleManager>();
        }
        _runner.tasks.Add(new Task { callback = callback, time = Time.time + delay, repeat = repeat, interval = interval });
    }

    public static void UnScheduleAll()
    {
        if (_runner != null)
        {
            _runner.tasks.Clear();
        }
    }

    void Update()
    {
        // A snapshot, so callbacks may schedule new calls or clear the list while this runs.
        float now = Time.time;
        Task[] due = tasks.Where(t => t.time <= now).OrderBy(t => t.time).ToArray();
        foreach (Task task in due)
        {
            // Skip calls cleared by an earlier callback's UnScheduleAll.
            if (!tasks.Contains(task))
            {
                continue;
            }
            if (task.repeat)
            {
                task.time = now + task.interval;
            }
            else
            {
                tasks.Remove(task);
            }
            try
            {
                task.callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
