# Codename: Dashboard, built for net48 with the dotnet SDK and run under Mono (see README.md).
NUGET ?= $(HOME)/.nuget/packages
XUNIT_CONSOLE = $(NUGET)/xunit.runner.console/2.9.3/tools/net48
PREFS_PORT = 8642
REPO_PORT = 8643
TEST_PREFS_PORT = 8652
export MONO_IOMAP = all
XVFB = xvfb-run -a -s "-screen 0 1280x1024x24"

.PHONY: build test run

build:
	dotnet build dashboard.csproj -nologo -v q
	gcc -shared -fPIC -I/usr/include/mono-2.0 -o out/libwin32stub.so stubs/win32/win32.c

test: build
	dotnet build stubs/PrefsService/PrefsService.csproj -nologo -v q
	dotnet build tests/tests.csproj -nologo -v q
	cp $(XUNIT_CONSOLE)/xunit.* tests/bin/
	cp tests/bin/tests.dll.config tests/bin/xunit.console.exe.config
	mono stubs/PrefsService/bin/PrefsService.exe $(TEST_PREFS_PORT) & service=$$!; \
	cd tests/bin && data=$$(mktemp -d) && mkdir -p $$data/config $$data/registry $$data/home && \
	  HOME=$$data/home XDG_CONFIG_HOME=$$data/config MONO_REGISTRY_PATH=$$data/registry \
	  $(XVFB) mono xunit.console.exe tests.dll -parallel none -noappdomain; \
	status=$$?; kill $$service; exit $$status

run: build
	dotnet build tests/SampleComponent/SampleComponent.csproj -nologo -v q
	dotnet build stubs/PrefsService/PrefsService.csproj -nologo -v q
	dotnet build examples/PackComponent/PackComponent.csproj -nologo -v q
	mkdir -p out/repository
	mono examples/PackComponent/bin/PackComponent.exe tests/SampleComponent/SampleComponent.pxp out/repository/SampleComponent.pimsxml
	echo SampleComponent.pimsxml > out/repository/components.txt
	mono stubs/PrefsService/bin/PrefsService.exe $(PREFS_PORT) & service=$$!; \
	(cd out/repository && exec python3 -m http.server $(REPO_PORT) --bind 127.0.0.1) & repository=$$!; \
	if [ -n "$$DISPLAY" ]; then mono out/dashboard.exe; else $(XVFB) mono out/dashboard.exe; fi; \
	kill $$service $$repository
