using Core.Utility;
using System.Diagnostics.CodeAnalysis;

// suppress for the view model that can't have base class purely because it's a BindableObject
[assembly: SuppressMessage("FodyWeavers", "NotifyPropertyChangedInfoForType",
  Scope = "type",
  Target = "SmartRock.Scene.NewGauge.RectShowView",
  MessageId = "The type does not inherit from a class.")]
[assembly: SuppressMessage("FodyWeavers", "NotifyPropertyChangedInfoForType",
  Scope = "type",
  Target = "SmartRock.Scene.NewGauge.TriangulationDiagramPage",
  MessageId = "The type does not inherit from a class.")]
