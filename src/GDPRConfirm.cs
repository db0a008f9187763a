/// <summary>
/// Holds consent prompt flags; a new instance has both set to true.
/// </summary>
public class GDPRConfirm {

	public bool firstShow;
	public bool agree;

	public GDPRConfirm(){
		firstShow = true;
		agree = true;
	}
}
