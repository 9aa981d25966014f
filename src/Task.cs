/*
 * Wraps a coroutine function in a task whose state goes from Created to Running and then to Error,
 * Success or Canceled, firing onStop when it ends. The function receives the task and must itself
 * call Success, Error or Cancel; each of these stops the coroutine, records the stop time and
 * notifies listeners. StartWhenSuccess defers Start until every listed prerequisite has succeeded.
 * It subscribes OnTaskFinished to their onStop events, and ClearDependencyTasks unsubscribes it
 * once the task starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;


[DebuggerDisplay("Name = {name}, State = {state}")]
public class Task
{
	public enum State
	{
		Created,
		Ready,
		Running,
		Error,
		Success,
		Canceled,
	}

	public event Action<Task> onStop;

    private string _name = string.Empty;
    private State _state = State.Created;
    private Coroutine _handler = null;
    private Func<Task, IEnumerator> _fun = null;
    private MonoBehaviour _mono = null;    
    private string _error;
    private DateTime _startTime;
    private DateTime _stopTime;

	private List<Task> _preTasks = new List<Task>();
   
    public Task(Func<Task, IEnumerator> fun)
    {
        if (fun == null) { throw new ArgumentNullException("Task::Task()"); }
		_fun = fun;
		// The default name is the delegate target's ToString, or the method name when the method
		// is static.
		_name = fun.Target != null ? fun.Target.ToString () : fun.Method.Name;
    }


    public bool finished
    {
        get { return _state == State.Error || _state == State.Success || _state == State.Canceled; }
    }

    public TimeSpan executeTime
    {
        get { return _stopTime - _startTime; }
    }

    public State state
    {
        get { return _state; }
    }

    public string name
    {
        get { return _name; }
        set { _name = value; }
    }

    public string error
    {
        get { return _error; }
    }

    public void Start(MonoBehaviour mono)
    {
        // Only a Created or Ready task can start; after it ends, Reset must be called before it
        // can start again.
        if (_state != State.Ready && _state != State.Created) { throw new InvalidOperationException("Task::Start"); }
        if (mono == null) { throw new ArgumentException("Task::StartWhenFinish"); }

		ClearDependencyTasks ();

        _startTime = DateTime.Now;
        UnityEngine.Debug.Log(string.Format("<color=yellow>Task[{0}] started!</color>", name));
        _mono = mono;
        // State is set to Running before the coroutine starts because StartCoroutine runs the
        // function up to its first yield at once. The function may call Success or Error there
        // while _handler is still null.
        _state = State.Running;
        _handler = mono.StartCoroutine(_fun(this));
    }

	public void StartWhenSuccess(MonoBehaviour mono, List<Task> tasks = null)
	{
		if (_state != State.Ready && _state != State.Created) { throw new InvalidOperationException("Task::Start"); }
		if (mono == null || tasks == null || tasks.Count <= 0) { throw new ArgumentException("Task::StartWhenFinish"); }

		ClearDependencyTasks ();

		_mono = mono;

		_preTasks = tasks;

		for (int i = 0; i < tasks.Count; i++)
		{
			if (tasks[i].state != State.Success || tasks[i].state != State.Error || tasks[i].state != State.Canceled)
				tasks [i].onStop += OnTaskFinished;
		}
		// Exists returns true when any prerequisite has not succeeded. The task starts now only if
		// all have already succeeded; otherwise it waits for OnTaskFinished.
		bool allFinish = tasks.Exists (o => {
			return o.state != State.Success;
		});

		if (!allFinish) {
			Start (_mono);
		}
	}

    public void Error(string error)
    {
        // Each ending method throws unless the task is Running, so a task can end only once per
        // start.
        if (_state != State.Running) { throw new InvalidOperationException("Task::Error"); }
        _error = error;
        _state = State.Error;
        if (_handler != null) { _mono.StopCoroutine(_handler); }

        _stopTime = DateTime.Now;
        UnityEngine.Debug.Log(string.Format("<color=yellow>Task[{0}] error! message: {1} {2:F2}</color>", name, error ?? "null", executeTime.TotalSeconds));
		if (onStop != null) 
		{
			onStop (this);
		}
    }

    public void Success()
    {
        if (_state != State.Running) { throw new InvalidOperationException("Task::Success"); }
        _state = State.Success;
        if (_handler != null) { _mono.StopCoroutine(_handler); }

        _stopTime = DateTime.Now;
        UnityEngine.Debug.Log(string.Format("<color=yellow>Task[{0}] success! {1:F2} seconds</color>", name, executeTime.TotalSeconds));
		if (onStop != null) 
		{
			onStop (this);
		}
    }

    public void Cancel()
    {
        if (_state != State.Running) { throw new InvalidOperationException("Task::Cancel"); }
        _state = State.Canceled;
        if (_handler != null)
        {
            _mono.StopCoroutine(_handler);
        }

        _stopTime = DateTime.Now;
        UnityEngine.Debug.Log(string.Format("<color=yellow>Task[{0}] calceled! {1:F2} seconds</color>", name, executeTime.TotalSeconds));
		if (onStop != null) 
		{
			onStop (this);
		}
    }

    /// <summary>
    /// Returns the task to Created so it can start again; onStop listeners are kept.
    /// </summary>
    public void Reset()
    {
        if (_handler != null && _mono != null)
        {
            _mono.StopCoroutine(_handler);
        }
        _state = State.Created;
        _handler = null;
        _startTime = default(DateTime);
        _stopTime = default(DateTime);
        _error = string.Empty;
    }


	private void ClearDependencyTasks()
	{
		if (_preTasks != null) 
		{
			for (int i = 0; i < _preTasks.Count; i++) {
				_preTasks [i].onStop -= OnTaskFinished;
			}
			_preTasks = null;
		}
	}

	/// <summary>
	/// Unsubscribes from each prerequisite as it finishes. The task starts only once every
	/// prerequisite is in Success, so one that fails or is canceled leaves this task waiting.
	/// </summary>
	private void OnTaskFinished(Task task)
	{
		task.onStop -= OnTaskFinished;
		for (int i = 0; i < _preTasks.Count; i++) {
			if (_preTasks [i].state != State.Success)
				return;
		}
		Start (_mono);
	}

}
