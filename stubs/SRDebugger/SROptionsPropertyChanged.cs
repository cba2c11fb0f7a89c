// Stand-in for SRDebugger (Stompy Robot): the delegate of its options container's PropertyChanged event.
public delegate void SROptionsPropertyChanged(object sender, string propertyName);
