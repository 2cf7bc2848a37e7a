#!/usr/bin/env bash
# Makes the start data in this folder from its plain sources, with the program's own Hasher
# (build the program first: dotnet build src/App.csproj). Run from this folder.
#   config.json  -> won/woo                (start configuration, AppState2.LoadFullConfig; its one advert
#                   image is won/advert.png, a blank placeholder)
#   catalog.json -> won/CatalogConfigFile  (exam catalog settings, ExamCatalog)
#   content.json -> won/content/ContentDataFileName  (the catalog's one content package, ContentPackage;
#                   its key is the first 8 characters of Hasher.HashKey of the secret in catalog.json)
#   schema.sql   -> wwf                    (bundled database, AppState2.EnsureUserDirectories)
set -euo pipefail
exe=${1:-../bin/Debug/net48/App.exe}
seal() {
  csharp -e "var h = System.Reflection.Assembly.LoadFrom(\"$exe\").GetType(\"Dialogs.Hasher\");
    var key = \"${3:-}\" == \"\" ? \"\" : ((string)h.GetMethod(\"HashKey\").Invoke(null, new object[] { \"${3:-}\" })).Substring(0, 8);
    var text = (string)h.GetMethod(\"Encrypt\").Invoke(null, new object[] { System.IO.File.ReadAllText(\"$1\"), key });
    System.IO.File.WriteAllBytes(\"$2\", System.Convert.FromBase64String(text));"
}
mkdir -p won/content
seal config.json won/woo
seal catalog.json won/CatalogConfigFile
seal content.json won/content/ContentDataFileName ContentSecretField
rm -f wwf && sqlite3 wwf < schema.sql
