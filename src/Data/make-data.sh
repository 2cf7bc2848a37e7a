#!/usr/bin/env bash
# Makes the start data in this folder from its plain sources, with the program's own Hasher
# (build the program first: dotnet build src/App.csproj). Run from this folder.
#   config.json  -> won/woo                (start configuration, AppState2.LoadFullConfig)
#   catalog.json -> won/CatalogConfigFile  (exam catalog settings, ExamCatalog)
#   schema.sql   -> wwf                    (bundled database, AppState2.EnsureUserDirectories)
set -euo pipefail
exe=${1:-../bin/Debug/net48/App.exe}
seal() {
  csharp -e "var h = System.Reflection.Assembly.LoadFrom(\"$exe\").GetType(\"Dialogs.Hasher\");
    var text = (string)h.GetMethod(\"Encrypt\").Invoke(null, new object[] { System.IO.File.ReadAllText(\"$1\"), \"\" });
    System.IO.File.WriteAllBytes(\"$2\", System.Convert.FromBase64String(text));"
}
mkdir -p won
seal config.json won/woo
seal catalog.json won/CatalogConfigFile
rm -f wwf && sqlite3 wwf < schema.sql
