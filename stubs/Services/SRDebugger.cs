// Stand-in for SRDebugger: the delegate that SROptions raises on a property change.
public delegate void SROptionsPropertyChanged(object sender, string propertyName);
