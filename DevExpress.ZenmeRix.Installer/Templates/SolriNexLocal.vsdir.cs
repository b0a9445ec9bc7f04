..\..\CR.StandardPlugInItemWizard.vsz|{BD359A86-BF88-4c4e-A7D2-6CDDA36C3B79}|#2101|10|#2201|C:\Addins\bin\DevExpress.SolriNex.Wizards.dll|201|0|#2301
..\..\CR.ToolWindowItemWizard.vsz|{BD359A86-BF88-4c4e-A7D2-6CDDA36C3B79}|#2102|20|#2202|C:\Addins\bin\DevExpress.SolriNex.Wizards.dll|202|0|#2302
..\..\CR.OptionsPageItemWizard.vsz|{BD359A86-BF88-4c4e-A7D2-6CDDA36C3B79}|#2103|30|#2203|C:\Addins\bin\DevExpress.SolriNex.Wizards.dll|203|0|#2303
