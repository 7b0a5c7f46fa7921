// 34 files call Debuger bare (without `using SimpleFramework;`); it lives in namespace SimpleFramework.
global using SimpleFramework;
