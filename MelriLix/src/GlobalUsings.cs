// The section shapes shared with TalvaTo are used throughout MelriLix.
global using DranemexRevitSectionMapping;
