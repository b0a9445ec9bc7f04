CR.SolriNexProjectWizard.vsz|{BD359A86-BF88-4c4e-A7D2-6CDDA36C3B79}|#2104|10|#2204|C:\Addins\bin\DevExpress.SolriNex.Wizards.dll|204|0|#2304
