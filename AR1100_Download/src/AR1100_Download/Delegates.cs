namespace AR1100_Download
{
    /// <summary>
    /// Delegate signatures for calling back into the form, so that UI updates from background work
    /// run on the UI thread.
    /// </summary>
    public delegate void thread_refresh_gauge();

    public delegate void thread_change_button_state(bool p_enable);

    /// <summary>
    /// Sets a named gauge pointer to a value.
    /// </summary>
    public delegate void thread_change_pointer_value(string p_gauge_name, double p_value);

    public delegate void thread_update_status_label(string p_text);

    public delegate void thread_update_filename_label(string p_text);

    /// <summary>
    /// Callback with no arguments that looks for the AR1100 (Form1.initializeDLL).
    /// </summary>
    public delegate void thread_initializeDLL();
}
