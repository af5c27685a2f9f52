# Builds everything into bin/: the C# assemblies (dotnet build, net48, run with mono) and,
# later, the native libraries (native/, stubs/) as lib*.so beside them.
# make        build all
# make test   build all and run the xunit tests under Xvfb

XUNIT = $(HOME)/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
BIN = bin

.PHONY: all csharp native test clean

all: csharp native

csharp:
	dotnet build tests/Pelranix.Tests.csproj -nologo -v q

native:
	mkdir -p $(BIN)
	$(MAKE) -C stubs/win32 OUT=$(CURDIR)/$(BIN)
	$(MAKE) -C native OUT=$(CURDIR)/$(BIN)
	$(MAKE) -C stubs/PelranixBrowser OUT=$(CURDIR)/$(BIN)

test: all
	MONO_IOMAP=all timeout 900 xvfb-run -a -s "-screen 0 1280x800x24" mono $(XUNIT) $(BIN)/Pelranix.Tests.exe -noshadow -appdomains denied

clean:
	rm -rf $(BIN) */obj tests/obj
