/// <summary>
/// Player options that GameManager saves and loads as one object. The field initializers are the
/// defaults used when loading throws.
/// </summary>
public class Settings
{
    public float musicVolume = 10;
    public float sfxVolume = 10;

    public float cameraSpeed = 3;
    public float fov = 6;
    public float rotateSpeed = 3; 
    public float bumperHue = 24;
    public float sideHue = 156;

    public bool showTimer = false;
    public bool followCamera = false;
    public bool useCursorRotation = false;

    public string leftControl = "a";
    public string rightControl = "d";
    public string restartControl = "r";
}
