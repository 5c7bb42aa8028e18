// The analysis command classes (namespace Revit.MS) and the section shapes shared with TalvaTo
// are used throughout MelriLix.
global using Revit.MS;
global using DranemexRevitSectionMapping;
