// Stand-in for NGUI (Tasharen UI kit): UISlider.
public class UISlider : UIProgressBar
{
}
