/// <summary>
/// Static shortcuts to scene objects: controller, camera, player, special cars and UI panels. Each
/// is null until some code assigns it.
/// </summary>
public class Stc
{
    public static GameCtrl gameCtrl;
    public static GameCamera camera;
    public static Player player;
    public static PoliceCar policeCar;
    public static ComingCar comingCar;
    public static UIRoot uiRoot;
    public static GamePanel gamePanel;
    public static GameOverPanel gameOver;
    public static GaragePanel garage;
}
