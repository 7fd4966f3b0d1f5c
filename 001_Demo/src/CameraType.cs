namespace Demo {
    /// <summary>
    /// Where Camera.Track places the eye relative to the tracked object.
    /// </summary>
    public enum CameraType
    {
        ThirdPersonClose,
        ThirdPersonFar,
        HighView
    }
}
