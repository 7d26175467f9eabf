/// <summary>
/// Three transition states, In, Out and Hold, with the values 0, 1 and 2.
/// </summary>
public enum SMTransitionState
{ 
	In,   
	Out,  
	Hold  
}
