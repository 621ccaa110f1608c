# Office 2007 silver
GroupBoxHeader.BackColor = #DDE0E5
GroupBoxHeader.ForeColor = #3B3B3B
ExplorerBarGroupHeader.BackColor = #D0D4DB
ExplorerBarGroupHeader.ForeColor = #3B3B3B
ExplorerBarSelectedGroupHeader.BackColor = #FFE2A0
Tab.BackColor = #DDE0E5
SelectedTab.BackColor = #FFFFFF
