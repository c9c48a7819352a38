@echo off
rem Builds bin\Debug\PackageSetup.msi from ..\Devices (and ..\Plugins) with the WiX 3 tools:
rem those in %1\3.11.1 when a WiX folder is given, else those of the installed WiX Toolset.
setlocal
set TOOLS=%WIX%bin\
if not "%~1"=="" set TOOLS=%~1\3.11.1\
set PLUGINS=
"%TOOLS%heat.exe" dir ..\Devices -nologo -gg -srd -sreg -cg DeviceFiles -dr DevicesFolder -var var.DevicesDir -out obj\Devices.wxs || exit /b 1
if exist ..\Plugins "%TOOLS%heat.exe" dir ..\Plugins -nologo -gg -srd -sreg -cg PluginFiles -dr PluginsFolder -var var.PluginsDir -out obj\Plugins.wxs || exit /b 1
if exist ..\Plugins set PLUGINS=-dPluginsDir=..\Plugins obj\Plugins.wxs
"%TOOLS%candle.exe" -nologo -dDevicesDir=..\Devices %PLUGINS% -out obj\ PackageSetup.wxs obj\Devices.wxs || exit /b 1
"%TOOLS%light.exe" -nologo -sval -out bin\Debug\PackageSetup.msi obj\*.wixobj || exit /b 1
